namespace RampArrow
{
    /// <summary>
    /// The settings of one ramp's arrow, as the settings window gives them and as each ramp stores
    /// them (RampExtensibleStorage): the line style, the arrowhead's size (feet) and angle
    /// (radians), arrows for each run before a landing, the arrow drawn from riser to riser, and all
    /// of a ramp's arrows in one shape.
    /// </summary>
    public class ArrowInfo
    {
        public ArrowInfo(string lineTypeName, double arrowLength, double angle,
            bool areArrowsBeforeLandingNeeded, bool isArrowExtendedToBoundaries, bool isDirectShapeCommon)
        {
            LineTypeName = lineTypeName;
            ArrowLength = arrowLength;
            Angle = angle;
            AreArrowsBeforeLandingNeeded = areArrowsBeforeLandingNeeded;
            IsArrowExtendedToBoundaries = isArrowExtendedToBoundaries;
            IsDirectShapeCommon = isDirectShapeCommon;
        }

        public string LineTypeName { get; }

        public double ArrowLength { get; }

        public double Angle { get; }

        public bool AreArrowsBeforeLandingNeeded { get; }

        public bool IsArrowExtendedToBoundaries { get; }

        public bool IsDirectShapeCommon { get; }
    }
}

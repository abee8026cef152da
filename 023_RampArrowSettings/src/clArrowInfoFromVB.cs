namespace RampArrowSettings
{
    /// <summary>
    /// The settings window's arrow settings: the ramp arrow's own settings, in the same order.
    /// </summary>
    public class clArrowInfoFromVB : RampArrow.ArrowInfo
    {
        public clArrowInfoFromVB(string lineType, double arrowSize, double arrowAngle,
            bool showArrowsBeforeLanding, bool extentionToBoundary, bool combineMultipleArrows)
            : base(lineType, arrowSize, arrowAngle, showArrowsBeforeLanding, extentionToBoundary, combineMultipleArrows)
        {
        }
    }
}

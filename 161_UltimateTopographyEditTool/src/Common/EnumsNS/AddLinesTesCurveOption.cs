namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How a curve is split into points: by spacing, by segment count, or smart points.
    /// </summary>
    internal enum AddLinesTesCurveOption
    {
        DistanceBetweenPoints = 0,
        DivideIntoSegments = 1,
        SmartPoints = 2,
        // The lines' own points (split lines, standard options) and the placeholder of invalid settings.
        Standard = 3,
        Default = 4
    }
}

namespace UltimateTopographyEditTool.Common.EnumsNS
{
    /// <summary>
    /// How a curve is split into points: by spacing, by segment count, or smart points.
    /// </summary>
    internal enum AddLinesTesCurveOption
    {
        DistanceBetweenPoints = 0,
        DivideIntoSegments = 1,
        SmartPoints = 2
    }
}

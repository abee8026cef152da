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
        // Standard options (and split lines) take the smart points, the one option the combo box
        // does not offer; invalid settings hold the first option as a placeholder.
        Standard = SmartPoints,
        Default = DistanceBetweenPoints,
        // The initial settings' line option: the line's own points, as the standard options (a
        // value of its own would have no text in the add-lines combo box, whose items it builds).
        Line = Standard
    }
}

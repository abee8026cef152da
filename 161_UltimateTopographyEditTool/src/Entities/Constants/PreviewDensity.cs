namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The density the add-faces view is reset to when no preview is shown: a value outside the
    /// slider's stops (0, 0.25, 0.5), as 041's faces adder passes it (5).
    /// </summary>
    internal static class PreviewDensity
    {
        public const double Undefined = 5;
    }
}

namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The zero the view models return for input that does not parse.
    /// </summary>
    internal static class DoubleExtension
    {
        public const double ZeroDouble = 0.0;
    }
}

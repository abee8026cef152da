namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The distance under which two points of the split lines count as one.
    /// </summary>
    internal static class GeneralConsts
    {
        public const double Epsilon = 1e-6;
    }
}

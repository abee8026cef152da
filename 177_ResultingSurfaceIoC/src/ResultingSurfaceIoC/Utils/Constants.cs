namespace ResultingSurfaceIoC.Utils
{
    /// <summary>
    /// The tool's fixed numbers.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Millimetres in a foot (the host's length unit).</summary>
        public const double FootToMm = 304.8;
    }
}

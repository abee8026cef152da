namespace ResultingSurfaceIoC.Utils
{
    /// <summary>
    /// The tool's fixed numbers.
    /// </summary>
    internal static class Constants
    {
        /// <summary>Millimetres in a foot (the host's length unit).</summary>
        public const double FootToMm = 304.8;

        /// <summary>Heights closer than this are one (the tool's line-sameness tolerance, 1e-5 ft).</summary>
        public const double Epsilon = 1e-5;
    }
}

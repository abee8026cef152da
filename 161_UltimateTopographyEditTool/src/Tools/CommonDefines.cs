namespace UltimateTopographyEditTool.Tools;

/// <summary>
/// The tool's shared tolerances, in the host's internal unit (feet).
/// </summary>
internal static class CommonDefines
{
    /// <summary>
    /// One millimetre: end points closer than this count as the same point.
    /// </summary>
    public const double Length_PrecisionMM = 1.0 / 304.8;
}

namespace UltimateTopographyEditTool.Common.Values;

/// <summary>
/// Lengths (in feet, the host's internal unit) below which the tool takes two points as one.
/// </summary>
internal static class Tolerance
{
    /// <summary>
    /// One millimetre: the half-size of the search box around a point.
    /// </summary>
    public const double RevitModelMillimetreTolerance = 1.0 / 304.8;

    /// <summary>
    /// Points and elevations closer than this are the same.
    /// </summary>
    public const double MicroscopicLength = 1e-6;
}

namespace UltimateTopographyEditTool.Common.Extensions;

/// <summary>
/// Lengths given in inches, in the host's internal unit (feet).
/// </summary>
internal static class UnitExtensions
{
    public static double ToInches(this double inches) => inches / 12.0;
}

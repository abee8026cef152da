/// <summary>
/// Shared distance tolerance for geometric comparisons.
/// </summary>
internal static class Geometry2
{
	public static double Tolerance = 1e-05;
}

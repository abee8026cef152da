/// <summary>
/// Computes distances between points.
/// </summary>
internal sealed class PointDistanceCalculator
{
}

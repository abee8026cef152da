namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Computes distances between points.
/// </summary>
internal sealed class PointDistanceCalculator
{
}

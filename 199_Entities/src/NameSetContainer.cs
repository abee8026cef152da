namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds sets of names.
/// </summary>
internal sealed class NameSetContainer
{
}

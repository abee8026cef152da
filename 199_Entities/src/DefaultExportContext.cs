namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds export state shared with the precondition.
/// </summary>
internal sealed class DefaultExportContext : IStateHolder
{
}

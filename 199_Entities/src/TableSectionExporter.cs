namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Processes schedule table sections.
/// </summary>
internal sealed class TableSectionExporter : IScheduleProcessor
{
}

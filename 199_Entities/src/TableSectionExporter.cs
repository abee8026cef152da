/// <summary>
/// Processes schedule table sections.
/// </summary>
internal sealed class TableSectionExporter : IScheduleProcessor
{
}

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Groups elements by built-in category according to the shared settings.
/// </summary>
internal sealed class BuiltInCategoryGrouper : IElementBatchUpdater
{
    private readonly PlantScheduleSettings _settings;

    public BuiltInCategoryGrouper(PlantScheduleSettings settings)
    {
        _settings = settings;
    }
}

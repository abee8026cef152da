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

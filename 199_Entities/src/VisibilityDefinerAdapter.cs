using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;

/// <summary>
/// Collects references through the visibility definer, using the options given at construction.
/// </summary>
internal sealed class VisibilityDefinerAdapter : IReferenceCollector
{
    private readonly IVisibilityDefiner _visibilityDefiner;
    private readonly VisibilityOptions _options;

    public VisibilityDefinerAdapter(IVisibilityDefiner visibilityDefiner, VisibilityOptions options)
    {
        _visibilityDefiner = visibilityDefiner;
        _options = options;
    }
}

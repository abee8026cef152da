using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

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

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Run precondition that checks the shared state holder.
/// </summary>
internal sealed class ExportSourceAdapter : IRunPrecondition
{
    private readonly IStateHolder _stateHolder;

    public ExportSourceAdapter(IStateHolder stateHolder)
    {
        _stateHolder = stateHolder;
    }
}

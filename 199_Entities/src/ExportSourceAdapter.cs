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

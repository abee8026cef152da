/// <summary>
/// Stores the most recently registered analysis phase and status; each Register call overwrites the
/// previous value, and reads before registration return field defaults.
/// </summary>
internal sealed class SchemeBindingHolder : IFilterRegistry
{
    private AnalysisPhase _phase;
    private AnalysisStatus _status;

    public SchemeBindingHolder()
    {
    }

    public AnalysisPhase GetPhase()
    {
        return _phase;
    }

    public void Register(AnalysisPhase phase)
    {
        _phase = phase;
    }

    public AnalysisStatus GetStatus()
    {
        return _status;
    }

    public void Register(AnalysisStatus status)
    {
        _status = status;
    }
}

namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Runs a tool's drag session through the drag detector: Initialize starts it, Update enables it,
/// Pause disables it and Reset stops it.
/// </summary>
internal sealed class SessionManagerService : SessionManager2
{
    private readonly IToggleState _toggleState;

    public SessionManagerService(IToggleState toggleState)
    {
        _toggleState = toggleState;
    }

    public void Initialize() => _toggleState.SetEnabled();

    public void Update() => _toggleState.SetEnabled(true);

    public void Pause() => _toggleState.SetEnabled(false);

    public void Reset() => _toggleState.Refresh();
}

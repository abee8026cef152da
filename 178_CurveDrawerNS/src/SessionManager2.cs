namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The drag session of a tool: started and enabled, paused and reset around its picks
/// (SessionManagerService).
/// </summary>
internal interface SessionManager2
{
    void Initialize();

    void Update();

    void Pause();

    void Reset();
}

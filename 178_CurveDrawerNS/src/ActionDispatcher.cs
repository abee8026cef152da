namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Ends what the host is waiting for when a drag starts (ActionDispatcherService).
/// </summary>
internal interface ActionDispatcher
{
    void Dispatch();

    void DispatchAlternate();
}

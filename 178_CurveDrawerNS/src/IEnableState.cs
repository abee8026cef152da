namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
/// <summary>
/// Reports whether a command can run right now.
/// </summary>
internal interface IEnableState
{
    /// <summary>
    /// Callers should check this before starting the command.
    /// </summary>
    bool IsEnabled();
}

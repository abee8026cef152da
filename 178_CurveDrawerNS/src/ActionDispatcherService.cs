using RevitWPFConnector.Common.UITools;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Ends the host's current pick with Esc; the alternate action presses Esc twice, which also leaves
/// the host's tool.
/// </summary>
internal sealed class ActionDispatcherService : ActionDispatcher
{
    public void Dispatch()
    {
        WinAPIUtils.SendEsc();
    }

    public void DispatchAlternate()
    {
        WinAPIUtils.SendEsc();
        WinAPIUtils.SendEsc();
    }
}

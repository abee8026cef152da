/*
 * Posts a Revit command, then uses two passes of one external event to check whether that command
 * produced a legend view that is now active. The first Execute arms the shared updater and raises
 * the event again without arming. The second reads the view id the updater caught and disarms the
 * updater. It launches the main range legend command only when that id matches the active
 * graphical view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class LegendCommandHandler
    : IExternalEventHandler
{
    private const int PostedCommandId = 33531;

    private bool _armOnNextRun;

    private ExternalEvent _externalEvent;

    public void BeginLaunch(UIApplication app)
    {
        this.ResetArmRequest();
        this.PostLegendCommand(app);
        this._externalEvent = ExternalEvent.Create(this);
        this.RaiseEvent(true);
    }

    private void ResetArmRequest()
    {
        this._armOnNextRun = false;
    }

    private void RaiseEvent(bool armUpdater)
    {
        // A pending raise is left alone, so the arming flag of a run that is already queued is not
        // overwritten.
        if (this._externalEvent.IsPending)
        {
            return;
        }

        this._armOnNextRun = armUpdater;
        this._externalEvent.Raise();
    }

    private void PostLegendCommand(UIApplication app)
    {
        RevitCommandId commandId = RevitCommandId.LookupPostableCommandId((PostableCommand)PostedCommandId);
        app.PostCommand(commandId);
    }

    public void Execute(UIApplication app)
    {
        LegendElementUpdater updater = LegendElementUpdater.GetInstance();

        if (this._armOnNextRun)
        {
            this._armOnNextRun = false;
            updater.Arm();
            this.RaiseEvent(false);
            return;
        }

        ElementId viewId = updater.GetViewElementId();
        updater.Disarm();

        if (viewId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        if (!app.ActiveUIDocument.ActiveGraphicalView.Id.Equals(viewId))
        {
            return;
        }

        new RangeLegend.Command().StartMainCommand(app);
    }

    public string GetName()
    {
        return nameof(LegendCommandHandler);
    }
}

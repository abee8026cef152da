/*
 * Visibility controller that subscribes to idling and UI activation callbacks, tracking the active
 * view, a tick count, the last cursor position and a busy flag alongside a lock object.
 */
using UI = Autodesk.Revit.UI;

internal sealed partial class ViewActivityWatcher : IVisibilityController
{
    private readonly IdleNotifier idleNotifier;
    private readonly IUiStateHandler uiStateHandler;
    private readonly IModeSwitch modeSwitch;
    private readonly ICurveSettings curveSettings;
    private readonly CurveProvider2 curveProvider2;
    private long lastTickCount;
    private UI.UIView activeUIView;
    private bool isBusy;
    private System.Drawing.Point? lastCursorPosition;
    private object syncRoot = new object();

    public ViewActivityWatcher(IdleNotifier idleNotifier, IUiStateHandler uiStateHandler, IModeSwitch modeSwitch, ICurveSettings curveSettings, CurveProvider2 curveProvider2)
    {
        this.idleNotifier = idleNotifier;
        this.uiStateHandler = uiStateHandler;
        this.modeSwitch = modeSwitch;
        this.curveSettings = curveSettings;
        this.curveProvider2 = curveProvider2;
        // Subscriptions come after every field is assigned, so a callback firing at once still
        // finds its collaborators set.
        this.idleNotifier.Subscribe(OnIdling);
        this.uiStateHandler.Activate(OnUiActivated);
    }
}

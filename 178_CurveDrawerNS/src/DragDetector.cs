/*
 * Watches the cursor over the active Revit view and starts a curve action when the cursor rests in
 * the view's drawing area while no other input or pick is in progress. Two callbacks feed
 * TryTrigger. The async runner's tick also requires the cursor to have moved since the last
 * trigger, and the session manager's tick does not. SetEnabled(UIApplication) must run before any
 * tick can trigger, because it stores the process id and the UIView that ShouldTrigger reads.
 * Refresh stops both sources, and the other SetEnabled overloads resume or toggle them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Drawing = System.Drawing;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class DragDetector : IToggleState
{
    private readonly IAsyncRunner asyncRunner;
    private readonly SessionManager sessionManager;
    private readonly ActionDispatcher dispatcher;
    private readonly ICurveTypeSelector curveTypeSelector;
    private readonly IPluginHost pluginHost;
    /// <summary>
    /// Set from the main window handle in SetEnabled(UIApplication). ShouldTrigger refuses whenever
    /// the value ask() gives at tick time differs from it.
    /// </summary>
    private long processId;

    private UIView uiView;

    /// <summary>
    /// Chosen in SetEnabled(UIApplication): true sends triggers to DispatchAlternate instead of
    /// Dispatch.
    /// </summary>
    private bool useAlternateAction;

    /// <summary>
    /// Cursor position of the last trigger. It is null until the first trigger and after each
    /// SetEnabled(UIApplication), which makes HasMoved report movement.
    /// </summary>
    private Drawing.Point? lastPosition;

    private object syncRoot = new object();

    public DragDetector(IAsyncRunner a, SessionManager b, ActionDispatcher c, ICurveTypeSelector d, IPluginHost e)
    {
        asyncRunner = a;
        sessionManager = b;
        dispatcher = c;
        curveTypeSelector = d;
        pluginHost = e;
        // Callbacks are wired once here. Runner ticks pass true and session ticks pass false to
        // TryTrigger.
        asyncRunner.Run(new Action(OnRunnerTick));
        sessionManager.Subscribe(new Action(OnSessionTick));
    }

    private void TryTrigger(bool a)
    {
        // The lock keeps the checks and the update of lastPosition together when both sources call
        // in at once.
        lock (syncRoot)
        {
            bool settingsChange = ShouldTrigger(a);
            bool flag = !settingsChange;
            if (!flag)
            {
                curveTypeSelector.Apply(PickStatus.ChangeMode);
                // Recorded so that the next runner tick fires again only after the cursor moves
                // more than 3 pixels.
                lastPosition = new Drawing.Point?(Cursor.Position);
                bool by = useAlternateAction;
                if (by)
                {
                    dispatcher.DispatchAlternate();
                }
                else
                {
                    dispatcher.Dispatch();
                }
            }
        }
    }

    private bool ShouldTrigger(bool a)
    {
        bool result;
        Drawing.Point point = Cursor.Position;
        // Movement is required only on runner ticks, where a is true.
        bool flag = a && !HasMoved(point, lastPosition);
        if (flag)
        {
            result = false;
        }
        else
        {
            uint num = new ProcessIdProvider().ask();
            bool flag2 = processId != (long)(ulong)num;
            if (flag2)
            {
                result = false;
            }
            else
            {
                bool flag3 = pluginHost.Configure(point);
                if (flag3)
                {
                    result = false;
                }
                else
                {
                    Autodesk.Revit.DB.Rectangle windowRectangle = uiView.GetWindowRectangle();
                    Autodesk.Revit.DB.Rectangle rectangle = GetDrawingArea(windowRectangle);
                    Autodesk.Revit.DB.Rectangle rectangle2 = GetCornerArea(windowRectangle);
                    // Example with a window of Left 0, Top 0, Right 1000, Bottom 800: the drawing
                    // area spans x 0 to 930 and the corner area spans x 800 to 1000 and y 0 to
                    // 200. So (850, 100) is rejected and (850, 300) passes.
                    bool flag4 = !IsInside(point, rectangle) || IsInside(point, rectangle2);
                    if (flag4)
                    {
                        result = false;
                    }
                    else
                    {
                        bool flag5 = Control.ModifierKeys == Keys.Alt || Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Escape;
                        if (flag5)
                        {
                            result = false;
                        }
                        else
                        {
                            // A pressed left button blocks the trigger unless the pick status
                            // equals ModifyByControlPoint.
                            bool flag6 = IsLeftButtonDown() && !curveTypeSelector.GetPickStatus().Equals(ModifyMode.ModifyByControlPoint);
                            if (flag6)
                            {
                                result = false;
                            }
                            else
                            {
                                // Only a pick status of None lets the trigger through.
                                bool flag7 = !curveTypeSelector.GetPickStatus().Equals(PickStatus.None);
                                if (flag7)
                                {
                                    result = false;
                                }
                                else
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    private bool HasMoved(Drawing.Point a, Drawing.Point? b)
    {
        bool flag = !b.HasValue;
        // Either axis counts. From (100, 100), the point (103, 102) has not moved and (104, 100)
        // has.
        return flag || Math.Abs(a.X - b.Value.X) > 3 || Math.Abs(a.Y - b.Value.Y) > 3;
    }

    private bool IsLeftButtonDown()
    {
        return (Control.MouseButtons & MouseButtons.Left) != MouseButtons.None;
    }

    private Autodesk.Revit.DB.Rectangle GetCornerArea(Autodesk.Revit.DB.Rectangle a)
    {
        Autodesk.Revit.DB.Rectangle result = new Autodesk.Revit.DB.Rectangle(a.Right - 200, a.Top, a.Right, a.Top + 200);
        return result;
    }

    private Autodesk.Revit.DB.Rectangle GetDrawingArea(Autodesk.Revit.DB.Rectangle a)
    {
        Autodesk.Revit.DB.Rectangle result = new Autodesk.Revit.DB.Rectangle(a.Left, a.Top, a.Right - 70, a.Bottom);
        return result;
    }

    private bool IsInside(Drawing.Point a, Autodesk.Revit.DB.Rectangle b)
    {
        // The comparisons are strict, so a point on any edge counts as outside.
        bool result = a.X > b.Left && a.X < b.Right && a.Y > b.Top && a.Y < b.Bottom;
        return result;
    }

    public void SetEnabled(UIApplication a, bool b = false)
    {
        this.useAlternateAction = b;
        this.lastPosition = null;
        this.processId = new ProcessIdProvider().ask(a.MainWindowHandle.ToInt64());
        this.asyncRunner.Run();
        this.sessionManager.Start(a);
        Autodesk.Revit.DB.View activeView = a.ActiveUIDocument.ActiveGraphicalView;
        // Picks the open UIView that shows the active graphical view, or null if none matches.
        this.uiView = a.ActiveUIDocument.GetOpenUIViews().FirstOrDefault((UIView v) => v.ViewId == activeView.Id);
    }

    public void SetEnabled()
    {
        this.asyncRunner.RunWithCallback();
        this.sessionManager.Resume();
    }

    public void Refresh()
    {
        this.asyncRunner.Stop();
        this.sessionManager.Stop();
    }

    public void SetEnabled(bool a)
    {
        this.asyncRunner.Run(a);
        this.sessionManager.SetEnabled(a);
    }

    private void OnRunnerTick()
    {
        this.TryTrigger(true);
    }

    private void OnSessionTick()
    {
        this.TryTrigger(false);
    }
}

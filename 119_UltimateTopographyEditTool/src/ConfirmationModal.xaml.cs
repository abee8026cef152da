/*
 * Shows an EdgeConditionWindow over a host window and places it at the host's reported location.
 * It passes a view model into the window and relays how the window ends through two multicast
 * callbacks: completed callbacks run when the window reports completion, and cancelled callbacks
 * run when it closes any other way. A flag set just before the presenter closes the window itself
 * tells these two cases apart. Enqueue creates a new window on each call, and Dequeue reads from
 * whichever window was created most recently.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using Converters;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DialogPresenter : IActionQueue2
{
  /// <summary>
  /// Supplies the owner handle and the screen position for each window this presenter opens.
  /// </summary>
  private readonly IToolCommandHandler2 WrapWindow;

  private EdgeConditionWindow Window;

  /// <summary>
  /// Set to true only when the presenter closes the window after completion, so that closing does
  /// not also count as a cancel.
  /// </summary>
  private bool EnforcedClosing;

  private Action CompletedAction;

  private Action CancelledAction;

  public DialogPresenter(IToolCommandHandler2 a)
  {
    this.WrapWindow = a;
  }

  public void EnqueueAction(Action a)
  {
    // The compare-exchange loop rereads the field and retries until no other thread has replaced
    // the delegate between the read and the write, so concurrent subscriptions are not lost.
    for (Action action = this.CompletedAction; (object) action != (object) System.Threading.Interlocked.CompareExchange<Action>(ref this.CompletedAction, (Action) System.Delegate.Combine((System.Delegate) action, (System.Delegate) a), action); action = this.CompletedAction)
      ;
  }

  public void DequeueAction(Action a)
  {
    for (Action action = this.CompletedAction; (object) action != (object) System.Threading.Interlocked.CompareExchange<Action>(ref this.CompletedAction, (Action) System.Delegate.Remove((System.Delegate) action, (System.Delegate) a), action); action = this.CompletedAction)
      ;
  }

  public void RunAction(Action a)
  {
    // Despite its name, this adds the action to the cancelled-callback list, using the same retry
    // loop.
    for (Action action = this.CancelledAction; (object) action != (object) System.Threading.Interlocked.CompareExchange<Action>(ref this.CancelledAction, (Action) System.Delegate.Combine((System.Delegate) action, (System.Delegate) a), action); action = this.CancelledAction)
      ;
  }

  public void CancelAction(Action a)
  {
    // Removes the action from the cancelled-callback list.
    for (Action action = this.CancelledAction; (object) action != (object) System.Threading.Interlocked.CompareExchange<Action>(ref this.CancelledAction, (Action) System.Delegate.Remove((System.Delegate) action, (System.Delegate) a), action); action = this.CancelledAction)
      ;
  }

  public void Enqueue(TypePropertiesViewModel a)
  {
    this.Window = new EdgeConditionWindow();
    // Each new window starts as not force-closed. Otherwise a flag left over from an earlier
    // completion would suppress the cancel callbacks.
    this.EnforcedClosing = false;
    this.Window.EnqueueAction(new Action(this.OnCompleted));
    this.Window.RunAction(new Action(this.OnWindowClosed));
    this.SetOwner();
    this.PlaceWindow();
    this.Window.Enqueue(a);
  }

  private void PlaceWindow()
  {
    this.Window.WindowStartupLocation = WindowStartupLocation.Manual;
    System.Drawing.Point point = this.WrapWindow.GetWindowLocation();
    this.Window.Top = (double) point.Y;
    this.Window.Left = (double) point.X;
  }

  private void SetOwner()
  {
    // The host supplies a native window handle rather than a WPF Window, so ownership is set
    // through WindowInteropHelper.
    new WindowInteropHelper((System.Windows.Window) this.Window).Owner = this.WrapWindow.GetWindowHandle();
  }

  public TypePropertiesViewModel Dequeue() => this.Window.Dequeue();

  /// <summary>
  /// The flag is raised before Close. If the window's close handler fires during Close, it then
  /// skips the cancel callbacks.
  /// </summary>
  private void OnCompleted()
  {
    this.EnforcedClosing = true;
    this.Window.Close();
    // The delegate is copied to a local before the null check, so a concurrent removal cannot
    // empty it between the check and the call.
    Action action = this.CompletedAction;
    if (action == null)
      return;
    action();
  }

  private void OnWindowClosed()
  {
    if (this.EnforcedClosing)
      return;
    Action cancelledAction = this.CancelledAction;
    if (cancelledAction == null)
      return;
    cancelledAction();
  }
}

using System;
using System.Drawing;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Actions are queued and removed by delegate, so removal relies on delegate equality.
/// </summary>
internal interface IActionQueue
{
    /// <summary>
    /// Takes a native-sized integer, not a delegate.
    /// </summary>
    void QueueAction(nint p0);
    void QueueAction();
    void RemoveAction();
    void ClearActions();
    void QueueAction(Action<Point?> p0);
    /// <summary>
    /// Removal takes the same delegate shape that was queued.
    /// </summary>
    void RemoveAction(Action<Point?> p0);
    void QueueAction(Action<Point?, Point?> p0);
    void RemoveAction(Action<Point?, Point?> p0);
    void QueueAction(Action p0);
    void RemoveAction(Action p0);
    void ClearActions(Action<Point?> p0);
    /// <summary>
    /// Draining takes a delegate of the same shape as the queued actions.
    /// </summary>
    void DrainQueue(Action<Point?> p0);
    void ClearActions(Action<Point?, Point?> p0);
    void DrainQueue(Action<Point?, Point?> p0);
}

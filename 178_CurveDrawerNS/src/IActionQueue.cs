using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Queues actions to run later, outside the current call.
/// </summary>
internal interface IActionQueue
{
    void Enqueue(Action action);
    /// <summary>
    /// Schedule lets the host choose when the action runs.
    /// </summary>
    void Schedule(Action action);
    void Enqueue();
}

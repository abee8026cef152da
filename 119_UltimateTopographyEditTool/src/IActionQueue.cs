using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Queues view models and actions; enqueue, post, run and cancel are separate operations.
/// </summary>
internal interface IActionQueue
{
    void Enqueue(TypePropertiesViewModel viewModel);
    TypePropertiesViewModel Dequeue();
    void EnqueueAction(System.Action action);
    void PostAction(System.Action action);
    void RunAction(System.Action action);
    void CancelAction(System.Action action);
}

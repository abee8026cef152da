using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Queues view models and actions; enqueue, post, run and cancel are separate operations.
/// </summary>
// IActionQueue2: the tool's IActionQueue here, named apart, for 145 holds another IActionQueue (other members) in the same global namespace
internal interface IActionQueue2
{
    void Enqueue(TypePropertiesViewModel viewModel);
    TypePropertiesViewModel Dequeue();
    void EnqueueAction(System.Action action);
    void PostAction(System.Action action);
    void RunAction(System.Action action);
    void CancelAction(System.Action action);
}

using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// 등록된 action들을 한꺼번에 실행한다.
/// </summary>
internal sealed class CompletionNotifier : IActionQueue
{
    private event Action Completed;

    public void Enqueue(Action action)
    {
        // Actions are combined into one multicast event, so a duplicate runs twice.
        this.Completed += action;
    }

    public void Schedule(Action action)
    {
        // This removes an action that was queued earlier.
        this.Completed -= action;
    }

    public void Enqueue()
    {
        // Nothing happens when no actions are queued.
        this.Completed?.Invoke();
    }
}

/// <summary>
/// Contract for an item with a timestamp, ready and enabled flags, invoked on a target with
/// arguments.
/// </summary>
internal interface IInvocable
{
    long Timestamp { get; }

    bool IsReady { get; }

    bool IsEnabled { get; }

    object Invoke(object target, object[] arguments);
} 

/// <inheritdoc/>
internal sealed class ShortcutHook : ShortcutHookBase
{
    /// <summary>
    /// Not readonly, so the interception object can be replaced after construction.
    /// </summary>
    private KeyInterception.KeyInterception keyInterception;
}

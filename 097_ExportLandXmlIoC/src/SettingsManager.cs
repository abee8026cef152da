/// <summary>
/// Lifecycle handler that holds a KeyInterception keyboard hook field.
/// </summary>
internal sealed class SettingsManager : ILifecycleHandler
{
    private KeyInterception.KeyInterception _keyboardHook;
}

using KeyInterception;

/// <summary>
/// The interception hook is one shared instance, so enabling and disabling it here affects every
/// user of that instance.
/// </summary>
internal sealed class KeyInterceptionToggle : IOverlayController
{
    public KeyInterceptionToggle()
    {
    }

    public void EnableKeyboard()
    {
        KeyInterception.KeyInterception.GetInstance().Enable();
    }

    public void HideOverlay()
    {
        KeyInterception.KeyInterception.GetInstance().Disable();
    }
}

using KeyInterception;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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

namespace TreeAreaOutline.Handlers.WindowsHandlers
{
    /// <summary>
    /// The host's hotkeys, switched off by the AutoHotkey scripts while the tool's window is open
    /// and on again after it: the suite's key interception (065_KeyInterception).
    /// </summary>
    public class KeyInterceptionByAutoHotkey
    {
        public void Enable()
        {
            KeyInterception.KeyInterception.GetInstance().Enable();
        }

        public void Disable()
        {
            KeyInterception.KeyInterception.GetInstance().Disable();
        }
    }
}

namespace SetProjectBasePoint.PressKeyNS
{
    /// <summary>
    /// The Windows virtual-key codes that WindowHandler posts to the host window.
    /// </summary>
    public enum VirtualKeyCode : uint
    {
        VK_RETURN = 0x0D,
        VK_ESCAPE = 0x1B
    }
}

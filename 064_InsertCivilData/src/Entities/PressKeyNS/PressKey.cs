using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.PressKeyNS;

/// <summary>
/// Synthesizes keyboard input through user32. Key events go to whichever window has focus, not to
/// the stored handle.
/// </summary>
internal class PressKey : IPressKey
{
    private System.IntPtr _handle;
    private const int WM_CHAR = 0x0102;
    private const uint WmKeydown = 0x0100;
    private const uint WM_KEYUP = 0x0101;
    private const int KEYEVENTF_KEYUP = 0x0002;
    private const int VK_MENU = 0x12;
    public const int VK_LCONTROL = 0xA2;
    
    [DllImport("user32.dll")]
    static extern bool PostMessage(System.IntPtr hWnd, uint msg, int wParam, int lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern short VkKeyScan(char ch);

    public void Init(Autodesk.Revit.UI.UIApplication uiapp)
    {
        _handle = uiapp.MainWindowHandle;
    }

    public void SendString(string text)
    {
        // ASCII encoding turns every non-ASCII character into '?'. Each character is mapped to
        // its key code for the current layout, with Shift when needed.
        var chars = System.Text.Encoding.ASCII.GetBytes(text);
        foreach (var character in chars)
        {
            short vk = VkKeyScan((char)character);
            if (vk == -1) continue;
            bool shift = (vk & 0x100) != 0;
            if (shift) keybd_event(0xA0, 0, 0, 0);
            keybd_event((byte)vk, 0, 0, 0);
            keybd_event((byte)vk, 0, KEYEVENTF_KEYUP, 0);
            if (shift) keybd_event(0xA0, 0, KEYEVENTF_KEYUP, 0);
        }
    }

    /// <summary>
    /// Leaves Ctrl held down until ReleaseCtrl is called, so every press needs a matching release.
    /// </summary>
    public void PressCtrl()
    {
        keybd_event(VK_LCONTROL, 0, 0, 0);
    }

    public void ReleaseCtrl()
    {
        keybd_event(VK_LCONTROL, 0, KEYEVENTF_KEYUP, 0);
    }
    
    /// <summary>
    /// Leaves Alt held down until ReleaseAlt is called.
    /// </summary>
    public void PressAlt()
    {
        keybd_event(VK_MENU, 0, 0, 0);
    }

    public void ReleaseAlt()
    {
        keybd_event(VK_MENU, 0, KEYEVENTF_KEYUP, 0);
    }
}

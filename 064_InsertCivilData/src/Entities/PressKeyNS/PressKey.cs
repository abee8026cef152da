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

    public void Init(Autodesk.Revit.UI.UIApplication uiapp)
    {
        _handle = uiapp.MainWindowHandle;
    }

    public void SendString(string text)
    {
        // ASCII encoding turns every non-ASCII character into '?'. Each byte is sent as a
        // virtual-key code, so only letters and digits map to the matching key.
        var chars = System.Text.Encoding.ASCII.GetBytes(text);
        foreach (var character in chars)
        {
            keybd_event(character, 0, 0, 0);
            keybd_event(character, 0, KEYEVENTF_KEYUP, 0);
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

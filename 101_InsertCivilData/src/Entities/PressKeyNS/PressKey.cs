/*
 * Simulates keyboard input with Win32 keybd_event, which goes to whatever window currently has
 * focus. SendString types ASCII text key by key. The Ctrl and Alt methods press and release the
 * left Control and Alt keys as separate calls, so each Press must be matched by its Release or the
 * key stays logically down. Init stores the Revit main window handle.
 */
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace InsertCivilData.Entities.PressKeyNS;

internal class PressKey : IPressKey
{
    private IntPtr _handle;

    [DllImport("user32.dll", SetLastError = false)]
    private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern short VkKeyScan(char ch);

    private const int WM_CHAR = 0x0102;
    private const uint WmKeydown = 0x0100;
    private const uint WM_KEYUP = 0x0101;
    private const int KEYEVENTF_KEYUP = 2;
    private const int VK_MENU = 0x12;
    public const int VK_LCONTROL = 0xA2;
        
    public PressKey()
    {
        _handle = IntPtr.Zero;
    }
        
    public void Init(UIApplication uiapp)
    {
        _handle = uiapp.MainWindowHandle;
    }

    public void SendString(string text)
    {
        // Each ASCII character is mapped to its key code for the current layout, with Shift when
        // needed; non-ASCII characters become '?'.
        var characterArray = Encoding.ASCII.GetBytes(text);

        foreach (var character in characterArray)
        {
            short vk = VkKeyScan((char)character);
            // VkKeyScan returns -1 when no key in the current layout produces the character, so
            // such characters are skipped.
            if (vk == -1) continue;
            // The low byte is the virtual-key code and bit 0x100 flags Shift. For example, 'A' on
            // a US layout gives 0x141: Shift is needed and the key is 0x41.
            bool shift = (vk & 0x100) != 0;
            // 0xA0 is the left Shift key; it is held only around this one character.
            if (shift) keybd_event(0xA0, 0, 0, 0);
            keybd_event((byte)vk, 0, 0, 0);
            keybd_event((byte)vk, 0, KEYEVENTF_KEYUP, 0);
            if (shift) keybd_event(0xA0, 0, KEYEVENTF_KEYUP, 0);
        }
    }

    public void PressCtrl()
    {
        keybd_event(VK_LCONTROL, 0, 0, 0);
    }

    public void ReleaseCtrl()
    {
        keybd_event(VK_LCONTROL, 0, KEYEVENTF_KEYUP, 0);
    }

    public void PressAlt()
    {
        keybd_event(VK_MENU, 0, 0, 0);
    }

    public void ReleaseAlt()
    {
        keybd_event(VK_MENU, 0, KEYEVENTF_KEYUP, 0);
    }

}

/*
 * Simulates keystrokes through user32. Esc posts a key-down message to the stored main window
 * handle, while the other methods inject system-wide key events with keybd_event. The handle is
 * static and set by Init, so Init must run before Esc has a window to post to; until then it stays
 * IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;

// ReSharper disable once InconsistentNaming
internal sealed class KeyboardSimulator : IPressKey
{
    public KeyboardSimulator()
    {
    }

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    static private extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    [DllImport("user32.dll", SetLastError = true)]
    static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

    const int KEYDOWN = 0x0100;
    const int KEYEVENTF_KEYUP = 0x0002;

    static IntPtr MainWindowHandle = IntPtr.Zero;

    [STAThread]
    public void Init(UIApplication uiapp)
    {
        MainWindowHandle = uiapp.MainWindowHandle;
    }

    public void Esc()
    {
        PostMessage(MainWindowHandle, KEYDOWN, 0x1B, 0);
    }
    public void EscFromKeyBoard()
    {
        PressKey(0x1B);
    }

    /// <summary>
    /// Sends key-down, waits 10 ms, then sends key-up, so the two arrive as separate events.
    /// </summary>
    private void PressKey(byte key)
    {
        KeyDown(key);
        Thread.Sleep(10);
        KeyUp(key);
    }

    private void KeyUp(byte key)
    {
        keybd_event(key, 0, KEYEVENTF_KEYUP, 0);
    }

    private void KeyDown(byte key)
    {
        keybd_event(key, 0, 0, 0);
    }

    /// <summary>
    /// Leaves the key held until ReleaseShift sends the matching key-up.
    /// </summary>
    public void PushShift()
    {
        KeyDown(0xA0);
    }

    public void ReleaseShift()
    {
        KeyUp(0xA0);
    }

    /// <summary>
    /// Each ASCII byte is used directly as a virtual-key code and sent as a down and then an up
    /// event; flag 2 is KEYEVENTF_KEYUP.
    /// </summary>
    public void SendString(string str)
    {
        byte[] chars = Encoding.ASCII.GetBytes(str);
        foreach (var c in chars)
        {
            keybd_event(c, 0, 0, 0);
            keybd_event(c, 0, 2, 0);
        }
    }
}

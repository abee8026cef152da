/*
 * Sends Escape keystrokes to Revit. Attach stores the main window handle in a static field shared
 * by all instances. ShowPreview posts a WM_KEYDOWN for Escape to that window, so Attach should run
 * first. HidePreview synthesizes an Escape press and release through keybd_event, which go to
 * whichever window has input focus.
 */
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;

internal class RevitKeySender : IPreviewController
{
    private static System.IntPtr mainForm = System.IntPtr.Zero;

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(System.IntPtr hwnd, uint msg, int wParam, int lParam);

    [
        DllImport("user32.dll", SetLastError = true)
    ]
    static extern void keybd_event(byte vk, byte scan, int flags, int extraInfo);

    const uint WmKeydown = 0x0100;
    const int VkEscape = 27;

    const int KeyUp = 2;

    [STAThread]
    public void Attach(UIApplication ui)
    {
        mainForm = ui.MainWindowHandle;
    }

    public void ShowPreview()
    {
        PostMessage(mainForm, WmKeydown, VkEscape, 0);
    }

    public void HidePreview()
    {
        keybd_event(VkEscape, 0, 0, 0);
        keybd_event(VkEscape, 0, KeyUp, 0);
    }
}

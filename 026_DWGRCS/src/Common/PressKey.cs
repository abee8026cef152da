using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DWGRCS.Common;

public static class PressKey
{
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool PostMessage(
        IntPtr hWnd, // handle to destination window
        UInt32 msg, // message
        int wParam, // first message parameter
        int lParam // second message parameter
    );

    private const UInt32 WM_KEYDOWN = 0x100; //send down
    /// <summary>
    /// The value 0x1B is the Escape virtual-key code, so this sends Escape despite the name VK_F5.
    /// </summary>
    private const Int32 VK_F5 = 0x1B; //default value is equal to Escape key VK_ESCAPE

    [STAThread]
    public static void Esc()
    {
        Process[] processlist = Process.GetProcessesByName("Revit");
        foreach (Process process in processlist)
        {
            PostMessage(process.MainWindowHandle, WM_KEYDOWN, VK_F5, 0);
        }
    }
}

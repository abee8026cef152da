/*
 * Posts an Escape key-down message to the main window of every running process named REVIT.
 * PostMessage queues the message and returns at once without waiting for it to be handled.
 */
using System;
using System.Runtime.InteropServices;

namespace AlignToSurface.Tools
{
    public static class PressKey
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [STAThread]
        public static void Esc()
        {
            foreach (var process in System.Diagnostics.Process.GetProcessesByName("REVIT"))   // Revit.exe     
            {
                // 256 is WM_KEYDOWN and 27 is the Escape virtual-key code. A process without a
                // main window has a zero handle here.
                PostMessage(process.MainWindowHandle, 256u, 27, 0);
            }
        }
    }
}

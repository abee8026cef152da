/*
 * Posts a key-down message with the Escape virtual-key code 0x1B to the main window of every
 * process named Revit, without waiting for it to be handled.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DorleLin.Common
{
    public static class PressKey
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [STAThread]
        public static void Esc()
        {
            Process[] processes = Process.GetProcessesByName("Revit");
            const int KEYDOWN = 0x0100;
            const int F5 = 0x001B;
            foreach (var P in processes)
            {
                PostMessage(P.MainWindowHandle, KEYDOWN, F5, 0);
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MatchSlope.Common
{
    /// <summary>
    /// Posts an Escape keydown to the main window of every process named "revit", to cancel the
    /// active command.
    /// </summary>
    public static class PressKey
    {
        [DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// message parameter：256(keydown)
        /// message code by using the Windows API (winuser.h)
        /// https://learn.microsoft.com/en-us/windows/win32/inputdev/virtual-key-codes
        /// </summary>
        [STAThread]
        public static void Esc()
        {
            Process[] procs = Process.GetProcessesByName("revit");//逐个Process
            foreach (Process proc in procs)
            {
                // Posted, not sent, so it returns before the key is handled.
                PostMessage(proc.MainWindowHandle, 0x100, 0x1B, 0);//ESC 0x1B=27
            }
            return;
        }
    }
}

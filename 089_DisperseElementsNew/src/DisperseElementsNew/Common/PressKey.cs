/*
 * Simulates Escape in every process named Autodesk.Revit.UI by posting WM_KEYDOWN (0x100) with
 * virtual key 27 to its main window; PostMessage only queues the message and doesn't wait for it
 * to be handled.
 */
using System;
using System.Runtime.InteropServices;

namespace DisperseElementsNew.Common
{
    public static class PressKey
    {
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private extern static bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [STAThread]
        public static void Esc()
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("Autodesk.Revit.UI");
            foreach (System.Diagnostics.Process p in processes)
            {
                PostMessage(p.MainWindowHandle, 0x100, 27, 0);
            }
        }

    }
}

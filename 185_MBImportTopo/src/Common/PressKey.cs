using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MBImportTopo.Common
{
    public static class PressKey
    {
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        private const uint WM_KEYDOWN = 0x0100;
        private const int VK_ESCAPE = 0x1B; // Mã phím ảo của Escape

        /// <summary>
        /// Posts Escape to the main window of every matching process; PostMessage queues the key
        /// without waiting.
        /// </summary>
        [STAThread]
        public static void Esc()
        {
            // Tìm tiến trình Revit
            Process[] processes = Process.GetProcessesByName(StringDecryptor.GetString(529993739));
            // No matching process means no message is sent; each matching process gets its own
            // keydown.
            foreach (Process p in processes)
            {
                // Gửi sự kiện WM_KEYDOWN với phím Escape tới tiến trình Revit
                PostMessage(p.MainWindowHandle, WM_KEYDOWN, VK_ESCAPE, 0);

            }
        }
    }
}

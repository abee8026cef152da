using System;
using System.Runtime.InteropServices;

namespace RevitWPFConnector.Common.UITools
{
    /// <summary>
    /// The Windows calls that the library's windows and shapes make.
    /// </summary>
    public static class WinAPIUtils
    {
        private const int VK_LBUTTON = 0x01;

        public delegate bool EnumWindowsProc(IntPtr handle, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        private const byte VK_ESCAPE = 0x1B;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte virtualKey, byte scan, uint flags, int extraInfo);

        /// <summary>
        /// Presses and releases Esc, which ends the host's current pick.
        /// </summary>
        public static void SendEsc()
        {
            keybd_event(VK_ESCAPE, 0, 0, 0);
            keybd_event(VK_ESCAPE, 0, KEYEVENTF_KEYUP, 0);
        }

        public static bool IsLeftMouseButtonPressed()
        {
            return (GetAsyncKeyState(VK_LBUTTON) & 0x8000) != 0;
        }

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int key);
    }
}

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

        public static bool IsLeftMouseButtonPressed()
        {
            return (GetAsyncKeyState(VK_LBUTTON) & 0x8000) != 0;
        }

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int key);
    }
}

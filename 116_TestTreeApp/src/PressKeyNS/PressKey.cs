namespace TestTreeApp.PressKeyNS
{
    using System;
    using System.Runtime.InteropServices;
    using Autodesk.Windows;

    /// <summary>
    /// Sends key messages to the host's main window and gives it the keyboard focus.
    /// </summary>
    public static class PressKey
    {
        [DllImport("USER32.DLL")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("USER32.DLL")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void SetFocusToRevit()
        {
            SetForegroundWindow(ComponentManager.ApplicationWindow);
        }
    }
}

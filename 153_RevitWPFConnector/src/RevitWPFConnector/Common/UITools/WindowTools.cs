using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Windows;

namespace RevitWPFConnector.Common.UITools
{
    /// <summary>
    /// The host's main window and the window calls of the library's overlays.
    /// </summary>
    public static class WindowTools
    {
        /// <summary>
        /// The nearest element of type T above the element in the visual tree; null when there is none.
        /// </summary>
        public static T FindParent<T>(System.Windows.DependencyObject child) where T : System.Windows.DependencyObject
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T)) parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            return parent as T;
        }

        private const uint WM_KEYDOWN = 0x100;

        private const uint VK_ESCAPE = 27;

        /// <summary>
        /// The host's main window as a WPF window; null where the host's main window is none.
        /// </summary>
        public static Window MainRevitWindow => ComponentManager.ApplicationWindow == IntPtr.Zero ? null : HwndSource.FromHwnd(ComponentManager.ApplicationWindow)?.RootVisual as Window;

        /// <summary>
        /// Ends the host's running pick, as the Escape key does.
        /// </summary>
        public static void CancelSelection()
        {
            PostMessage(ComponentManager.ApplicationWindow, WM_KEYDOWN, VK_ESCAPE, 0);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// The display's scale: its pixels per inch over the 96 of a window unit.
        /// </summary>
        public static double GetScale(System.Windows.Forms.Screen screen)
        {
            var point = new POINT { X = screen.Bounds.Left + 1, Y = screen.Bounds.Top + 1 };
            var monitor = MonitorFromPoint(point, 2);
            GetDpiForMonitor(monitor, 0, out var dpiX, out _);
            return dpiX / 96.0;
        }

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr handle, out uint processId);

        /// <summary>
        /// Gives the keyboard back to the host's main window.
        /// </summary>
        public static void SetFocusToRevit()
        {
            SetForegroundWindow(ComponentManager.ApplicationWindow);
        }

        [DllImport("Shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT point, uint flags);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr handle, uint message, uint wParam, uint lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }
    }
}

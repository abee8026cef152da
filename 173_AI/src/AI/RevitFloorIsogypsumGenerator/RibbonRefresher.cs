using System;
using System.Runtime.InteropServices;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Has the host's main window draw itself again once a dialog above it has closed.
    /// </summary>
    public static class RibbonRefresher
    {
        public static void RefreshApplicationWindow()
        {
            InvalidateRect(Autodesk.Windows.ComponentManager.ApplicationWindow, IntPtr.Zero, true);
        }

        [DllImport("user32.dll")]
        private static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
    }
}

/*
 * Posts a fixed keyboard message to Revit's main window, whose handle Init stores once from the
 * UIApplication.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

#endregion

namespace PasteCurb.Common.PressKeyNS
{
    public static class PressKey
    {
        private static IList<IntPtr> _revitWindowHandle;

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg,
            int wParam, int lParam);

        [STAThread]
        public static void Init(UIApplication uiapp)
        {
            // Only the first call stores a handle; later calls, even with another UIApplication,
            // change nothing.
            if (_revitWindowHandle != null)
            {
                return;
            }

            _revitWindowHandle = new List<IntPtr>
            {
                uiapp.MainWindowHandle
            };
        }

        public static void Esc()
        {
            // Init must run first; otherwise the list is null and the loop throws.
            foreach (var handle in _revitWindowHandle)
            {
                // PostMessage queues the message and returns without waiting for Revit to handle
                // it.
                PostMessage(handle, 0x100, 0x1B, 0);
            }
        }
    }
}

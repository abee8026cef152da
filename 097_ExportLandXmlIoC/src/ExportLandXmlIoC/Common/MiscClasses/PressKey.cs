/*
 * Sends key presses to Revit from code: Init stores the main window handle once, Esc posts a key
 * message to each stored window, and EscFromKeyBoard synthesizes a press and release through
 * keybd_event. Esc needs Init to have run first, because the window list is null until then.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.Revit.UI;

namespace ExportLandXmlIoC.Common.MiscClasses
{
    public static class PressKey
    {
        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, int extraInfo);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessage(IntPtr hwnd, uint msg, int wParam, int lParam);

        private static IList<IntPtr> _parentAutocadWindows;

        [STAThread]
        public static void Init(UIApplication uiapp)
        {
            // Later calls keep the first stored handle, even when given another UIApplication.
            if (_parentAutocadWindows != null) return;

            _parentAutocadWindows = new List<IntPtr>
            {
                uiapp.MainWindowHandle
            };
        }

        public static void Esc()
        {
            foreach (var parentEntryWindow in _parentAutocadWindows)
            {
                // PostMessage only queues the message and returns without waiting for the window
                // to handle it.
                PostMessage(parentEntryWindow, 0x100, 0x1B, 0);
            }
        }

        public static void EscFromKeyBoard()
        {
            // Unlike Esc, this goes to whichever window has keyboard focus, not to the stored
            // handle.
            HoldKey(0x1B);
        }

        private static void HoldKey(byte keyValue)
        {
            PushKey(keyValue);
            // The key stays down for about 10 ms, and the calling thread is blocked for that time.
            Thread.Sleep(10);
            ReleaseKey(keyValue);
        }

        private static void ReleaseKey(byte keyValue)
        {
            keybd_event(keyValue, 0, 0x0002, 0);
        }

        private static void PushKey(byte keyValue)
        {
            keybd_event(keyValue, 0, 0, 0);
        }
    }
}

/*
 * Sends Escape to Revit's main window in two ways. Esc posts a WM_KEYDOWN message (0x0100) with
 * virtual key 27 to each stored window handle. EscFromKeyBoard instead simulates a physical key
 * press and release through keybd_event, with a 10 ms pause in between. Init must run before Esc,
 * because the handle list is null until Init fills it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace ExportLandXmlIoC.Common.MiscClasses
{
    public static class PressKey
    {
        #region [Message Area]

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool mf__PostMessage(IntPtr hWnd, uint flags, int key, int lParam);

        private static IList<IntPtr> _wind;

        #endregion

        [STAThread]
        public static void Init(UIApplication uiapp)
        {
            if (_wind != null)
                return;

            _wind = new List<IntPtr> { uiapp.MainWindowHandle };
        }

        public static void Esc()
        {
            // Requires Init to have run first; otherwise _wind is null and the loop throws.
            foreach (var win in _wind)
            {
                mf__PostMessage(win, 0x0100, 27, 0);
            }
        }

        public static void EscFromKeyBoard()
        {
            mf__MiddlePress(27);
        }

        private static void mf__MiddlePress(byte vKey)
        {
            mf__KeyDown(vKey);
            System.Threading.Thread.Sleep(10);
            mf__KeyUp(vKey);
        }

        private static void mf__KeyUp(byte vKey)
        {
            // Flag 2 marks a key release; mf__KeyDown passes 0 for a key press.
            keybd_event(vKey, 0, 2, 0);
        }

        private static void mf__KeyDown(byte vKey)
        {
            keybd_event(vKey, 0, 0, 0);
        }

        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
    }
}

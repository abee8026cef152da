/*
 * Answers Revit dialogs automatically while it is subscribed to the DialogBoxShowing event. A
 * dialog with a blank id, or an id in the OK set, gets result 1, and an id in the close set gets
 * result 2. Init must run before Activate.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS
{
    internal class DialogBoxesSupressor : IDialogBoxesSupressor
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        private const int WM_LBUTTONDOWN = 0x201;

        private const int WM_LBUTTONUP = 0x202;

        private const int MK_LBUTTON = 0x202;

        private UIApplication _uiApp;

        private readonly HashSet<string> _idsToClose = ["Dialog_Revit_DuplicatedMarker"]; 
        private readonly HashSet<string> _idsToOk = ["TaskDialog_Merging_Elements"]; 

        private IntPtr _hwnd;

        public void Init(UIApplication uiApp)
        {
            // The application is stored before DisActivate so the handler is removed from this
            // application, and a later Activate leaves exactly one subscription.
            _uiApp = uiApp;
            DisActivate();
            _hwnd = uiApp.MainWindowHandle;
        }

        /// <summary>
        /// This throws if Init has not run, and each call adds one more subscription.
        /// </summary>
        public void Activate() => _uiApp.DialogBoxShowing += DialogBoxShowing;

        public void DisActivate()
        {
            // The null check lets DisActivate run before Init without failing.
            if (_uiApp == null) return;
            _uiApp.DialogBoxShowing -= DialogBoxShowing;
        }

        private void DialogBoxShowing(object sender, Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs e)
        {
            // A dialog with no id is answered at once, and the id sets are never consulted for it.
            if (string.IsNullOrWhiteSpace(e.DialogId))
            {
                e.OverrideResult(1);
                return;
            }

            if (_idsToClose.Contains(e.DialogId)) e.OverrideResult(2);

            if (_idsToOk.Contains(e.DialogId)) e.OverrideResult(1);
        }

        private void SendOk()
        {
            const int IDOK = 0x1;

            // The IDOK child control is looked up on the main window handle saved in Init, and a
            // press is simulated by sending button down and then button up.
            IntPtr OkHwndID = GetDlgItem(_hwnd, IDOK);

            if (OkHwndID == IntPtr.Zero) return;

            SendMessage(OkHwndID, WM_LBUTTONDOWN, 0, 0);
            SendMessage(OkHwndID, WM_LBUTTONUP, 0, 0);
        }
    }
}

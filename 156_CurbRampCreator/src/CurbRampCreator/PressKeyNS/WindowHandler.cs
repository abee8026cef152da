using Autodesk.Revit.UI;
using Autodesk.Windows;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using SD = System.Drawing;
using SW = System.Windows;
using EnvironmentTextBox;

namespace CurbRampCreator.PressKeyNS
{
    /// <summary>
    /// Class to obtain the Win32 Window Object of Revit and to position
    /// windows relative to it
    /// </summary>
    public static class WindowHandler
    {
        private static System.Windows.Forms.IWin32Window WindowHandle;
        /// <summary>
        /// Horizontal offset in unscaled pixels from Revit's left edge.
        /// </summary>
        private static int vertStackSpacingFromTopLeftOfRevit = 20;
        /// <summary>
        /// Added to the ribbon height so the dialog sits below the ribbon's first row of buttons.
        /// </summary>
        private static int firstButtonHeightAndBorders = 56;

        /// <summary>
        /// Acquire the window object and save it so the IWin32Window
        /// is available later
        /// </summary>
        public static void GetActiveWin32Window()
        {
            // get this objects window handle
            WindowHandle = new JtWindowHandle(ComponentManager.ApplicationWindow);
        }

        /// <summary>
        /// Press Escape key, PostMessage.
        /// </summary>
        public static void CancelSelection()
        {
            // Key-down of Escape (virtual key 27) is only queued and returns at once; no key-up is
            // sent.
            PressKey.PostMessage(ComponentManager.ApplicationWindow, 0x100, 27, 0);
        }

        /// <summary>
        /// Press Escape key, Send message.
        /// </summary>
        public static void CancelSelectionSend()
        {
            // Blocks until the window has handled the Escape key-down; WindowHandle must be set by
            // GetActiveWin32Window first.
            PressKey.SendMessage(WindowHandle.Handle, 0x100, 27, 0);
        }

        /// <summary>
        /// Force revit window to front of all other open winodws
        /// </summary>
        public static void SetFocusToRevit()
        {
            IntPtr revitHandle = ComponentManager.ApplicationWindow;
            PressKey.SetForegroundWindow(revitHandle);
        }

        /// <summary>
        /// bind the WPF Window to the Revit Window
        /// </summary>
        /// <param name="view">The WPF Window to bind</param>
        public static void SetRevitAsFather(Window view)
        {
            var helper = new SW.Interop.WindowInteropHelper(view);
            // With Revit as owner, the WPF window stays above Revit and minimizes with it.
            helper.Owner = ComponentManager.ApplicationWindow;
        }

        ///<summary>
        ///based on the windows resolutin bind the top left corner of the window
        ///WPF to below the UI ribbon panel.
        ///</summary>
        public static void SetStartPosition(Window view, UIApplication uiapp)
        {
            var lpoint = GetLocationPoint(uiapp);
            // Manual startup location is needed or WPF ignores Top and Left.
            view.WindowStartupLocation = WindowStartupLocation.Manual;
            // Raised 80 units above the computed point.
            view.Top = lpoint.Y - 80;
            view.Left = lpoint.X;
        }

        /// <summary>
        /// scale the horizontal and vertical starting point,
        /// because we can move this window if the position changes
        /// and it will be related to the revit location properly.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        public static System.Drawing.Point GetLocationPoint(UIApplication uiapp)
        {
            // Revit's window extents are in physical pixels; WPF placement needs values divided by
            // the monitor scale.
            var rawPoint = getUnscaledPoint(uiapp);
            double scale = GetScale(rawPoint, uiapp);
            var scaledPoint = ScalePoint(rawPoint, scale);

            double ypos = getVerticalHeightOfBottomOfTopPanel();
            ypos += firstButtonHeightAndBorders;
            // Ribbon height plus button row is multiplied by scale before the final division in
            // ScalePoint, so this part ends up roughly unscaled.
            ypos *= scale;

            var desiredPoint = new System.Drawing.Point(
                rawPoint.X + (int)(vertStackSpacingFromTopLeftOfRevit * scale),
                rawPoint.Y + (int)ypos);

            var scaledDesired = ScalePoint(desiredPoint, scale);

            // If the point below the ribbon falls within an open view (with margin), the plain
            // top-left corner of Revit is used instead.
            var lpoint = isInternalPoint(uiapp, scaledDesired, scale) ?
                scaledPoint :
                scaledDesired;
            return lpoint;
        }

        ///<summary> from the Revit App, retrieve the left top corner of the window</summary>
        ///<param name="uiapp">Revit app</param>
        private static System.Drawing.Point getUnscaledPoint(UIApplication uiapp)
        {
            var uiappBounds = uiapp.MainWindowExtents;
            double top = uiappBounds.Top;
            double left = uiappBounds.Left;
            var unscaledPoint = new System.Drawing.Point((int)left, (int)top);
            return unscaledPoint;
        }

        /// <summary>
        /// Gets scale for a monitor
        /// </summary>
        public static double GetScale(System.Drawing.Point point, UIApplication uiapp)
        {
            System.Windows.Forms.Screen p = getRevitMonitor(uiapp);

            var r = p.Bounds;
            r.Inflate(15, 15);
            // A point within 15 pixels of the monitor bounds uses effective DPI; otherwise angular
            // DPI is used.
            double scale = isInternalPoint(r, point) ? p.GetScale() : p.GetAngScale();
            return scale;
        }

        /// <summary>
        /// get the screen that revit is working on.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private static System.Windows.Forms.Screen getRevitMonitor(UIApplication uiapp)
        {
            //get current screen for revit.
            var screen = getScreenContainingWindow(uiapp);
            return screen;
        }

        /// <summary>
        /// get's the current screen that the window is on
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        private static System.Windows.Forms.Screen getScreenContainingWindow(UIApplication uiapp)
        {
            try
            {
                // Uses the monitor holding the larger part of Revit's main window.
                return System.Windows.Forms.Screen.FromHandle(ComponentManager.ApplicationWindow);
            }
            catch (Exception)
            {
                // Fallback takes the first process named Revit; an empty list throws here.
                Process[] pname = Process.GetProcessesByName("Revit");
                return System.Windows.Forms.Screen.FromHandle(pname[0].MainWindowHandle);
            }

        }

        /// <summary>
        /// scale a point by the calculated scale
        /// </summary>
        /// <param name="newPoint"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static System.Drawing.Point ScalePoint(System.Drawing.Point newPoint, double scale)
        {
            // Divides by scale, turning physical pixels into device-independent units; at scale
            // 1.5, 300 becomes 200.
            var result = new System.Drawing.Point((int)(newPoint.X / scale), (int)(newPoint.Y / scale));
            return result;
        }

        /// <summary>
        /// Vertical Offset so the window has eligible position in conjunction with the revit window.
        /// </summary>
        /// <returns></returns>
        private static double getVerticalHeightOfBottomOfTopPanel()
        {
            var tabPanels = ComponentManager.Ribbon.ActiveTab;
            // Height of the whole ribbon control, in WPF units.
            var tabRibbonPanel = tabPanels.RibbonControl.ActualHeight;
            return tabRibbonPanel;
        }

        /// <summary>
        /// Does any rectangle of the open revit views on the screen contain the point?
        /// </summary>
        /// <param name="uiapp"></param>
        /// <param name="p"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        private static bool isInternalPoint(UIApplication uiapp, System.Drawing.Point p, double scale)
        {
            var rectangles = uiapp.ActiveUIDocument.GetOpenUIViews().Select(x => x.GetWindowRectangle());
            foreach (var rect in rectangles)
            {
                // View rectangles are converted into the same divided units as the point being
                // tested.
                var clipRect = new SD.Rectangle((int)(rect.Left / scale), (int)(rect.Top / scale), (int)((rect.Right - rect.Left) / scale), (int)((rect.Bottom - rect.Top) / scale));
                // Each view rectangle grows by 30 times scale on every side before the test.
                clipRect.Inflate((int)(30 * scale), (int)(30 * scale));
                if (clipRect.Contains(p)) return true;
            }
            return false;
        }

        private static bool isInternalPoint(System.Drawing.Rectangle window, System.Drawing.Point p)
        {
            var intersects = window.Contains(p);
            return intersects;
        }

        /// <summary>
        /// reset the unsafe window
        /// </summary>
        public static void ResetWin32Window()
        {
            WindowHandle = null;
        }
    }
}

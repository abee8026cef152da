/*
 * Places WPF windows over the Revit main window and posts keystrokes to it. GetLocationPoint takes
 * the main window's top-left corner, finds a display scale for its screen, and proposes a point
 * shifted right by dx and down past the ribbon height plus dy. If that point falls near any open
 * view window, it falls back to the corner divided by the scale. SetStartPosition applies the
 * result, and the cancel methods need GetActiveWin32Window to have filled the cached handle first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Point = System.Drawing.Point;

namespace TestTreeApp.PressKeyNS
{
    public static class WindowHandler
    {
        /// <summary>
        /// Shared target of both cancel methods; set by GetActiveWin32Window and cleared by
        /// ResetWin32Window, so calling a cancel method while it is null throws.
        /// </summary>
        private static System.Windows.Forms.IWin32Window win32Window;
        private const int dx = 20;
        private static int dy = 56;
        public static void GetActiveWin32Window()
        {
            win32Window = new JtWindowHandle(ComponentManager.ApplicationWindow);
        }

        public static void CancelSelection()
        {
            // Passes message 0x0100 with key code 27, Escape, through PostMessage;
            // CancelSelectionSend passes the same arguments through SendMessage instead.
            PressKey.PostMessage(win32Window.Handle, 0x0100, 27, 0);
        }
        public static void CancelSelectionSend()
        {
            PressKey.SendMessage(win32Window.Handle, 0x0100, 27, 0);
        }
        public static IntPtr GetMainWindowHandle(UIApplication uiapp)
        {
            var result = uiapp.MainWindowHandle;
            return result;
        }
        public static void SetRevitAsFather(Window view, UIApplication uiapp)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(view);
            // Owning the window by Revit's main handle keeps it in front of Revit and minimizes
            // and closes it along with Revit.
            helper.Owner = uiapp.MainWindowHandle;
        }
        public static void SetStartPosition(Window view, UIApplication uiapp)
        {
            var p = GetLocationPoint(uiapp);
            view.WindowStartupLocation = WindowStartupLocation.Manual;
            // Lifts the window 10 units above the computed point.
            view.Top = p.Y - 10;
            view.Left = p.X;
        }
        public static void ResetWin32Window()
        {
            win32Window = null;
        }

        public static Point GetLocationPoint(UIApplication uiapp)
        {
            var pTopLautPointInPixels = GetTopLeftPointOfMainWindowExtents(uiapp);
            var uiScreenScale = GetUiScreenScale(pTopLautPointInPixels, uiapp);
            Point pTopLeftPointInAngstroms = GetTopLeftPointOfMainWindowExtents(pTopLautPointInPixels, uiScreenScale);
            var ribbonHeight2 = GetRibbonControlHeight();
            ribbonHeight2 += dy;
            ribbonHeight2 *= uiScreenScale;


            // Trace with corner (100, 50), scale 1.5 and ribbon height 120: the vertical offset is
            // (120+56)*1.5 = 264, so this point is (130, 314), which the next call divides back to
            // (86, 209); the corner alone divides to (66, 33).
            Point pAdvPointInAngstroms = new Point(pTopLautPointInPixels.X + (int)(dx * uiScreenScale), pTopLautPointInPixels.Y + (int)ribbonHeight2);
            var pAdvPointInPixels = GetTopLeftPointOfMainWindowExtents(pAdvPointInAngstroms, uiScreenScale);
            var correctedAdv = GetNonHotPoint(uiapp, pAdvPointInPixels, uiScreenScale);

            // When the shifted point lands near an open view, the corner-based point, (66, 33) in
            // the trace, is returned; otherwise the shifted one, (86, 209).
            var p = correctedAdv ? pTopLeftPointInAngstroms : pAdvPointInPixels;
            return p;
        }
        private static Point GetTopLeftPointOfMainWindowExtents(UIApplication uiapp)
        {
            var rect = uiapp.MainWindowExtents;
            double top = rect.Top;
            double left = rect.Left;
            Point pTopLeftPointInPixels = new Point((int)left, (int)top);
            return pTopLeftPointInPixels;
        }
        private static double GetUiScreenScale(Point pTopLeftPointInPixels, UIApplication uiapp)
        {
            var porterScreen = GetRelevantScreen(uiapp);
            var screenBounds = porterScreen.Bounds;
            // Growing the bounds by 15 on each side still counts a window whose corner sits just
            // off the screen, such as at (-8, -8), as being on it.
            screenBounds.Inflate(15, 15);
            var isRevitWindowOnThisScreen = IsScreenContains(screenBounds, pTopLeftPointInPixels);
            // Uses the screen's GetScale when the corner is on that screen and GetAngScale
            // otherwise.
            var s = isRevitWindowOnThisScreen ? porterScreen.GetScale() : porterScreen.GetAngScale();
            double uiScreenSCale = s;
            return uiScreenSCale;
        }
        private static System.Windows.Forms.Screen GetRelevantScreen(UIApplication uiapp)
        {
            var result = GetScreenByWindowHandle(uiapp);
            return result;
        }
        private static System.Windows.Forms.Screen GetScreenByWindowHandle(UIApplication uiapp)
        {
            var result = System.Windows.Forms.Screen.FromHandle(uiapp.MainWindowHandle);
            return result;
        }
        private static Point GetTopLeftPointOfMainWindowExtents(Point pTopLeftPointInPixels, double uiScreenScale)
        {
            // Both coordinates are divided by the scale and truncated to whole units.
            Point pTopLeftPointInAngstroms = new Point((int)(pTopLeftPointInPixels.X / uiScreenScale), (int)(pTopLeftPointInPixels.Y / uiScreenScale));
            return pTopLeftPointInAngstroms;
        }
        private static double GetRibbonControlHeight()
        {
            RibbonTab activeTab = ComponentManager.Ribbon.ActiveTab;
            RibbonControl ribbonControl = activeTab.RibbonControl;
            var ribbonHeight = ribbonControl.ActualHeight;
            return ribbonHeight;
        }
        private static bool GetNonHotPoint(UIApplication uiapp, Point pPointInPixels, double uiScreenScale)
        {
            // Each view rectangle is divided by the scale and grown by 30 times the scale on every
            // side before the test; the first hit returns true, and no open views give false.
            IEnumerable<Autodesk.Revit.DB.Rectangle> rects = uiapp.ActiveUIDocument.GetOpenUIViews().Select(uiview => uiview.GetWindowRectangle());
            foreach (var rect in rects)
            {
                System.Drawing.Rectangle r = new System.Drawing.Rectangle((int)(rect.Left / uiScreenScale), (int)(rect.Top / uiScreenScale), (int)((rect.Right - rect.Left) / uiScreenScale), (int)((rect.Bottom - rect.Top) / uiScreenScale));
                r.Inflate((int)(30 * uiScreenScale), (int)(30 * uiScreenScale));
                var nameRectContainsLaut = r.Contains(pPointInPixels);
                if (nameRectContainsLaut == true) return true;
            }
            return false;
        }
        private static bool IsScreenContains(System.Drawing.Rectangle screenBounds, Point pTopLeftPointInPixels)
        {
            var r = screenBounds.Contains(pTopLeftPointInPixels);
            return r;
        }
    }
}

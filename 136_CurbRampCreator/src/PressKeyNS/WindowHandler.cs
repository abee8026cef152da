/*
 * Helpers that act on the Revit main window: they send key messages to it, give it focus, make a
 * WPF window its child, and place a WPF window near its top-left corner. Placement runs from
 * GetLocationPoint through the main window extents and the DPI scale of its screen to two
 * candidate points in device-independent units. The ribbon-adjusted point is used unless it falls
 * on an open view. _revitWindow is shared state: GetActiveWin32Window fills it, ResetWin32Window
 * clears it, and CancelSelectionSend reads it, so that call needs the handle cached first.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using Autodesk.Revit.DB;

namespace CurbRampCreator.PressKeyNS
{
    public static class WindowHandler
    {
        /// <summary>
        /// Cached main-window handle; it stays null until GetActiveWin32Window runs.
        /// </summary>
        private static System.Windows.Forms.IWin32Window _revitWindow;
        /// <summary>
        /// Horizontal offset for the second candidate point. It is multiplied by the scale and then
        /// divided by it again, so it ends up unscaled, and it is separate from the similarly named
        /// local in GetLocationPoint.
        /// </summary>
        private static int MarginHeightTaskbar = 20;
        private const int TitleTaskbarBorderHeight = 56;

        public static void GetActiveWin32Window()
        {
            _revitWindow = new JtWindowHandle(Autodesk.Windows.ComponentManager.ApplicationWindow);
        }

        public static void CancelSelection()
        {
            // 0x100 is the WM_KEYDOWN value from PressKey.KEYBOARD_MSG. PostMessage queues the
            // message and returns at once, whereas CancelSelectionSend uses SendMessage, which
            // waits until the window has handled it.
            PressKey.PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, 0x100, 27, 0);
        }
        public static void CancelSelectionSend()
        {
            PressKey.SendMessage(_revitWindow.Handle, 0x100, 27, 0);
        }
        public static void SetFocusToRevit()
        {
            var revitWindow = Autodesk.Windows.ComponentManager.ApplicationWindow;
            PressKey.SetForegroundWindow(revitWindow);
        }

        public static void SetRevitAsFather(Window view)
        {
            // Setting Owner to the Revit main window keeps the WPF window above it and minimises
            // it along with it.
            var helper = new System.Windows.Interop.WindowInteropHelper(view);
            //set the owner of the new dlg to Revit main window
            helper.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }
        public static void SetStartPosition(Window view, Autodesk.Revit.UI.UIApplication uiapp)
        {
            System.Drawing.Point scaledPoint = GetLocationPoint(uiapp);
            view.WindowStartupLocation = WindowStartupLocation.Manual;
            // The window is lifted 80 units above the chosen point.
            view.Top = scaledPoint.Y - 80;
            view.Left = scaledPoint.X;
        }
        public static System.Drawing.Point GetLocationPoint(Autodesk.Revit.UI.UIApplication uiapp)
        {
            double marginHeightTaskbar;
            var newPoint = GetRevitWindowCoordinates(uiapp);
            var scale = GetScale(newPoint, uiapp);
            var scaledPoint = ScalePoint(newPoint, scale);
            marginHeightTaskbar = GetRibbonControlHeightOfSelectedRibbonTab();
            marginHeightTaskbar += TitleTaskbarBorderHeight;
            marginHeightTaskbar *= scale;
            // Example: with the window at (0,0), scale 1.5 and a ribbon 100 high, the vertical
            // margin is (100 + 56) × 1.5 = 234 and the horizontal one 20 × 1.5 = 30. newPoint2 is
            // then (30, 234), and ScalePoint turns it into (20, 156).
            var newPoint2 = new System.Drawing.Point(newPoint.X + (int)(MarginHeightTaskbar * scale), newPoint.Y + (int)marginHeightTaskbar);
            var scaledPoint2 = ScalePoint(newPoint2, scale);
            // If the ribbon-adjusted point lies over an open view, including its margin, the plain
            // scaled top-left of the main window is used instead.
            var locationPoint = IsPointInsideOpenUIViews(uiapp, scaledPoint2, scale) ? scaledPoint : scaledPoint2;
            return locationPoint;
        }

        private static System.Drawing.Point GetRevitWindowCoordinates(Autodesk.Revit.UI.UIApplication a)
        {
            var r3 = a.MainWindowExtents;
            var top = r3.Top;
            var left = r3.Left;
            var newPoint = new System.Drawing.Point((int)left, (int)top);
            return newPoint;

        }

        public static double GetScale(System.Drawing.Point point, Autodesk.Revit.UI.UIApplication uiapp)
        {
            var screen = GetCurrentScreen(uiapp);
            var rectangle = screen.Bounds;
            // The screen bounds grow by 15 pixels on each side, so a point slightly past the edge
            // still counts as on this screen. Outside that area the angular DPI is used instead of
            // the effective one.
            rectangle.Inflate(15, 15);
            var isPointInScreen = IsPointInRectangle(rectangle, point);
            double scale = isPointInScreen ? screen.GetScale() :
            screen.GetAngScale();
            return scale;
        }

        private static Screen GetCurrentScreen(Autodesk.Revit.UI.UIApplication a)
        {
            Screen screen = GetScreen(a);
            return screen;
        }

        private static Screen GetScreen(Autodesk.Revit.UI.UIApplication a)
        {
            try
            {
                return Screen.FromHandle(Autodesk.Windows.ComponentManager.ApplicationWindow);
            }
            catch (Exception)
            {
                // If the handle lookup throws, the main window of the first process named "Revit"
                // is used instead.
                Process[] processes = Process.GetProcessesByName("Revit");
                Process myProcess = processes[0];
                return Screen.FromHandle(myProcess.MainWindowHandle);
            }
        }
        public static System.Drawing.Point ScalePoint(System.Drawing.Point newPoint, double scale)
        {
            // Dividing by the scale converts device pixels to device-independent units, and the
            // casts truncate, so (31, 47) at scale 1.5 gives (20, 31).
            System.Drawing.Point scaledPoint = new System.Drawing.Point((int)(newPoint.X / scale), (int)(newPoint.Y / scale));
            return scaledPoint;
        }

        private static double GetRibbonControlHeightOfSelectedRibbonTab()
        {
            // Height of the active ribbon tab's control in WPF units, which becomes part of the
            // vertical offset.
            var v1 = Autodesk.Windows.ComponentManager.Ribbon.ActiveTab.RibbonControl as System.Windows.FrameworkElement;
            var height = v1.ActualHeight;
            return height;
        }

        private static bool IsPointInsideOpenUIViews(Autodesk.Revit.UI.UIApplication a, System.Drawing.Point point, double scale)

        {
            var uiViewRectangles = a.ActiveUIDocument.GetOpenUIViews().Select(v => v.GetWindowRectangle());
            foreach (var uiViewPoints in uiViewRectangles)
            {
                // View rectangles arrive in pixels and are divided by the scale to match the
                // point's units. They are then grown by 30 × scale on each side, which is 45 units
                // at scale 1.5.
                var relativeArea = new System.Drawing.Rectangle(
                    (int)(uiViewPoints.Left / scale),
                    (int)(uiViewPoints.Top / scale),
                    (int)((uiViewPoints.Right - uiViewPoints.Left) / scale),
                    (int)((uiViewPoints.Bottom - uiViewPoints.Top) / scale));
                relativeArea.Inflate((int)(30 * scale), (int)(30 * scale));
                if (relativeArea.Contains(point))
                {
                    return true;
                }
            }
            return false;
        }


        private static bool IsPointInRectangle(System.Drawing.Rectangle a, System.Drawing.Point point)
        {
            var isPointInRectangle = a.Contains(point);
            return isPointInRectangle;
        }
        public static void ResetWin32Window()
        {
            // After this, CancelSelectionSend needs GetActiveWin32Window to run again before it
            // has a handle to use.
            _revitWindow = null;
        }



    }

}

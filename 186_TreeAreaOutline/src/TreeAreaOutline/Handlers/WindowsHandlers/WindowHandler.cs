/*
 * Places a WPF window next to Revit's main window and can send Escape to that main window.
 * GetLocationPoint takes the main window's top-left corner from MainWindowExtents and picks a
 * scale from the screen that shows Revit. It then builds two candidates: the bare corner, and the
 * corner shifted right and down past the ribbon. Both candidates are divided by the scale. The
 * shifted point is used unless it lies within a margin of 30 times the scale of an open view's
 * rectangle, in which case the bare corner is used.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using EnvironmentTextBox; // ScreenExtensions: GetScale, GetAngScale
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using View = Autodesk.Revit.DB.View;

namespace TreeAreaOutline.Handlers.WindowsHandlers
{
    public static class WindowHandler
    {
        /// <summary>
        /// Unscaled rightward shift from the main window corner, used for the shifted candidate
        /// position.
        /// </summary>
        private static readonly int _width = 20;
        /// <summary>
        /// Unscaled downward shift, added on top of the ribbon's actual height before scaling.
        /// </summary>
        private static readonly int _height = 56;

        public static void CancelSelection(UIApplication uiapp)
        {
            var lHwnd = IntPtr.Zero;
            lHwnd = GetMainWindowHandle(uiapp);
            // The Escape key-down goes through PressKey.PostMessage; CancelSelectionSend is
            // identical except that it calls PressKey.SendMessage.
            PressKey.PostMessage(lHwnd, NativeMethods.WM_KEYDOWN, (uint)Keys.Escape, 0);
        }
        public static void CancelSelectionSend(UIApplication uiapp)
        {
            var lHwnd = IntPtr.Zero;
            lHwnd = GetMainWindowHandle(uiapp);
            PressKey.SendMessage(lHwnd, NativeMethods.WM_KEYDOWN, (uint)Keys.Escape, 0);
        }

        public static void SetRevitAsFather(Window view, UIApplication uiapp)
        {
            var form = new System.Windows.Interop.WindowInteropHelper(view);
            // Owner takes a native handle, so the WPF window becomes owned by Revit's main window
            // even though Revit exposes no WPF Window object.
            form.Owner = GetMainWindowHandle(uiapp);
        }

        public static IntPtr GetMainWindowHandle(UIApplication uiapp)
        {
            return uiapp.MainWindowHandle;
        }

        public static void SetStartPosition(Window view, UIApplication uiapp)
        {
            Point point = GetLocationPoint(uiapp);

            // Manual startup location is what makes WPF honor the Top and Left values assigned
            // next.
            view.WindowStartupLocation = WindowStartupLocation.Manual;
            view.Top = point.Y;
            view.Left = point.X;
        }

        public static Point GetLocationPoint(UIApplication uiapp)
        {
            var point = GetRevitWindowInfo(uiapp);

            var scale = GetScale(point, uiapp);

            var point1 = ScalePoint(point, scale);

            var offsetHeight = GetHeightOffsetFromWindow();

            offsetHeight += _height;
            offsetHeight *= scale;

            // Worked example: corner (100, 50), scale 1.5 and ribbon height 120 give an offset of
            // (120 + 56) * 1.5 = 264, a shifted point of (130, 314), point1 (66, 33) and point2
            // (86, 209).
            Point newPoint = new Point(point.X + ((int)(_width * scale)), point.Y + (int)offsetHeight);
            var point2 = ScalePoint(newPoint, scale);

            // Both candidates are already divided by the scale, matching the units that
            // SetStartPosition writes into Top and Left.
            Point resultPoint = CheckIfPointInsideWindow(uiapp, point2, scale) ? point1 : point2;

            return resultPoint;
        }

        private static Point GetRevitWindowInfo(UIApplication uiapp)
        {
            var mainWindowHandle = uiapp.MainWindowExtents;
            var rTop = mainWindowHandle.Top;
            var rLeft = mainWindowHandle.Left;
            Point point = new Point(rLeft, rTop);
            return point;
        }

        public static double GetScale(Point point, UIApplication uiapp)
        {
            Screen screen = FindScreenByHwnd(uiapp);

            Rectangle newRectangle = screen.Bounds;
            // A corner up to 15 pixels outside the screen bounds still counts as on that screen,
            // which selects GetScale over GetAngScale.
            newRectangle.Inflate(15, 15); // In case screen borders are a little of

            var scale = CheckIfWindowOnTheScreen(newRectangle, point) ? screen.GetScale() : screen.GetAngScale();
            return scale;
        }

        private static Screen FindScreenByHwnd(UIApplication uiapp)
        {
            // In separate method for debugging possibility 
            Screen screen = GetScreenForRevitWindow(uiapp);
            return screen;
        }

        static Screen GetScreenForRevitWindow(UIApplication uiapp)
        {
            // Screen.FromHandle returns the monitor that holds the largest part of Revit's main
            // window, so the scale follows the monitor Revit mostly sits on.
            Screen result = Screen.FromHandle(GetMainWindowHandle(uiapp));
            return result;
        }

        public static Point ScalePoint(Point newPoint, double scale)
        {
            // The int casts truncate, so 314 / 1.5 = 209.33 becomes 209.
            var point1 = new Point((int)(newPoint.X / scale), (int)(newPoint.Y / scale));
            return point1;
        }

        private static double GetHeightOffsetFromWindow()
        {
            // Needs an active ribbon tab, because ActiveTab is dereferenced directly to read the
            // ribbon's rendered height.
            RibbonTab activeTab = ComponentManager.Ribbon.ActiveTab;
            RibbonControl ribbonControl = activeTab.RibbonControl;
            var height = ribbonControl.ActualHeight;
            return height;
        }
        
        private static bool CheckIfPointInsideWindow(UIApplication uiapp, System.Drawing.Point point, double scale)
        {
            // Needs an active UI document. Each open view's rectangle is divided by the scale like
            // the candidate point, then grown on every side by 30 times the scale before the
            // containment test.
            var rects = uiapp.ActiveUIDocument.GetOpenUIViews().Select(q => q.GetWindowRectangle());
            foreach (var rect in rects)
            {
                System.Drawing.Rectangle screenRect = new System.Drawing.Rectangle((int)(rect.Left / scale), (int)(rect.Top / scale), (int)((rect.Right - rect.Left) / scale),
                                                       (int)((rect.Bottom - rect.Top) / scale));
                screenRect.Inflate((int)(30 * scale), (int)(30 * scale));
                if (screenRect.Contains(point))
                {
                    return true;
                }
            }
            return false;
        }
        private static bool CheckIfWindowOnTheScreen(Rectangle rectangle, Point point)
        {
            var result = rectangle.Contains(point);
            return result;
        }
    }
}

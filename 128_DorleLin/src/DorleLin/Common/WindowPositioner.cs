/*
 * Computes a screen position for a tool window over Revit. The main window's top-left corner and
 * the DPI scale of the monitor holding it give a candidate point offset past the ribbon, converted
 * back to unscaled units. If that point falls near an open view, it is replaced by a spot 20 units
 * inside the main window's corner.
 */
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace DorleLin.Common
{
    public static class WindowPositioner
    {
        private static int xOffset = 20;
        private static int yOffset = (int)( 0 + 56 );

        public static System.Drawing.Point GetLocationPoint( UIApplication uiapp )
        {
            var uiAppRectPoint = GetUIAppRectPoint( uiapp );
            var scale = GetBestMonitorScale( uiAppRectPoint, uiapp );

            var unscaledUiAppRectPoint = GetUnscaledPoint( uiAppRectPoint, scale );
            var verticalOffset = GetRibbonHeight( uiapp );
            verticalOffset += yOffset;
            // Ribbon height and the fixed offset are added before scaling. With scale 1.5, ribbon
            // 120 and the window at (0,0), the candidate is (30, 264), unscaled to (20, 176).
            verticalOffset *= scale;
            var muchOffCenter = new System.Drawing.Point(
                uiAppRectPoint.X + (int)( xOffset * scale ),
                uiAppRectPoint.Y + (int)verticalOffset );

            var unscaledMuchOffCenter = GetUnscaledPoint( muchOffCenter, scale );

            if (!AreCentersVisible( uiapp, unscaledMuchOffCenter, scale ))
                return unscaledMuchOffCenter;

            return new System.Drawing.Point(
                unscaledUiAppRectPoint.X + 20,
                unscaledUiAppRectPoint.Y + 20 );
        }

        /// <summary>
        /// Converts each open view's window rectangle to unscaled units, grows it by 30 times the
        /// scale on every side and reports whether the point falls in any. An active document is
        /// required, since ActiveUIDocument is dereferenced.
        /// </summary>
        private static bool AreCentersVisible( UIApplication uiapp, System.Drawing.Point point, double scale )
        {
            foreach (var view in uiapp.ActiveUIDocument.GetOpenUIViews())
            {
                var rect = view.GetWindowRectangle();
                var viewRect = new System.Drawing.Rectangle(
                    (int)( rect.Left / scale ),
                    (int)( rect.Top / scale ),
                    (int)( ( rect.Right - rect.Left ) / scale ),
                    (int)( ( rect.Bottom - rect.Top ) / scale ) );

                viewRect.Inflate( (int)( 30 * scale ), (int)( 30 * scale ) );

                if (viewRect.Contains( point ))
                    return true;
            }

            return false;
        }

        private static double GetBestMonitorScale( System.Drawing.Point uiAppRectPoint, UIApplication uiapp )
        {
            var screen = System.Windows.Forms.Screen.FromHandle( uiapp.MainWindowHandle );

            var bounds = screen.Bounds;
            // A 15-pixel margin keeps a corner slightly off-screen, such as (-8,-8) on a screen
            // starting at (0,0), counted as inside, so the effective scale is used; otherwise the
            // angular scale is.
            bounds.Inflate( 15, 15 );
            if (!IsRectContainsPoint( bounds, uiAppRectPoint ))
                return screen.GetAngScale();

            return screen.GetScale();
        }

        private static System.Drawing.Point GetUnscaledPoint(
            System.Drawing.Point point,
            double scale )
        {
            return new System.Drawing.Point(
                (int)( point.X / scale ),
                (int)( point.Y / scale ) );
        }

        private static double GetRibbonHeight( UIApplication _ )
        {
            return Autodesk.Windows.ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
        }

        private static System.Drawing.Point GetUIAppRectPoint( UIApplication uiapp )
        {
            var rect = uiapp.MainWindowExtents;
            var top = rect.Top;

            var point = new System.Drawing.Point( (int)rect.Left, (int)top );
            return point;
        }

        private static bool IsRectContainsPoint( System.Drawing.Rectangle rect, System.Drawing.Point point )
        {
            return rect.Contains( point );
        }
    }
}

/*
 * Converts a screen pixel point into a model point on the active view's plane. It takes the
 * point's fractional position within the view's window rectangle and applies it to the view's zoom
 * corners; points outside the window give null. GetActiveView supplies the UIView matching the
 * active graphical view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using System.Linq;

namespace CurbRampCreator.PressKeyNS
{
    public static class WindowCoordinateTransformer
    {
        public static XYZ FromScreenToRevit(UIDocument uiDocument, System.Drawing.Point p)
        {
            XYZ result;
            var uiView = GetActiveView(uiDocument);
            var activeView = uiDocument.ActiveGraphicalView;
            var rect = uiView.GetWindowRectangle();
            // Example: window Left 100, Right 300 and p.X 150 give 50 / 200 = 0.25; a point beyond
            // either side falls outside 0..1 and yields null.
            double xPercentage = (double)(p.X - rect.Left) / (rect.Right - rect.Left); // between 0 and 1
            if (xPercentage > 1 || xPercentage < 0)
                result = null;
            else
            {
                // Screen Y grows downward, so measuring from Bottom over (Top - Bottom) puts the
                // bottom edge at 0 and the top edge at 1, matching the view's up direction.
                double yPercentage = (double)(p.Y - rect.Bottom) / (rect.Top - rect.Bottom); // between 0 and 1
                if (yPercentage > 1 || yPercentage < 0)
                    result = null;
                else
                {
                    var bottomLeft_topRight = uiView.GetZoomCorners();
                    var botLeft = bottomLeft_topRight[0];
                    var topRight = bottomLeft_topRight[1];
                    // A line along the right direction from the bottom-left corner and a line
                    // going down from the top-right corner meet at the bottom-right corner, so d1
                    // and d2 are the visible width and height in model units.
                    var line1 = Line.CreateUnbound(botLeft, activeView.RightDirection);
                    var line2 = Line.CreateUnbound(topRight, activeView.UpDirection.Negate());
                    XYZ result0 = null;
                    result0 = GeomUtils.GetIntersectionPoint(line2, line1);
                    if (null == result0)
                        result = null;
                    else
                    {
                        var d1 = result0.DistanceTo(botLeft);
                        var d2 = result0.DistanceTo(topRight);
                        result = botLeft
                             + activeView.RightDirection.Normalize() * xPercentage * d1
                             + activeView.UpDirection.Normalize() * yPercentage * d2;
                    }
                }
            }
            return result;
        }

        private static UIView GetActiveView(UIDocument uIDocument)
        {
            var activeView = uIDocument.ActiveGraphicalView;
            var uiView = uIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == activeView.Id);
            return uiView;
        }
    }
}

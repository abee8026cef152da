/*
 * Converts a screen pixel inside the active view's window into a model point on the view's visible
 * plane. The pixel's position within the window rectangle becomes a fraction from 0 to 1 on each
 * axis. The view's zoom corners and directions give the visible width and height. The fractions
 * then scale those lengths from the lower-left corner.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace SoftscapeArea.Handlers
{
    public static class WindowCoordinateTransformer
    {
        public static XYZ FromScreenToRevit(UIDocument uiDocument, System.Drawing.Point p)
        {
            UIView uiView = GetUIViewForActiveView(uiDocument)!;

            Autodesk.Revit.DB.View view = uiDocument.ActiveGraphicalView;

            Rectangle revitWindow = uiView.GetWindowRectangle();

            // Example: Left 100, Right 300 and p.X 150 give (150-100)/200 = 0.25; points outside
            // the window return null.
            double windowRelX = ((double)p.X - revitWindow.Left) / (revitWindow.Right - revitWindow.Left);
            if (windowRelX > 1 || windowRelX < 0) { return null!; }

            // windowRelY from bottom to top.
            double windowRelY = ((double)p.Y - revitWindow.Bottom) / (revitWindow.Top - revitWindow.Bottom);
            // Example: Top 0, Bottom 400 and p.Y 300 give (300-400)/(0-400) = 0.25, measured up
            // from the bottom edge.
            if (windowRelY > 1 || windowRelY < 0) { return null!; }

            var corners = uiView.GetZoomCorners(); // Both corners are in a plane parallel to plane in wchich lies UCS origin.
            XYZ lBottomCorner = corners[0];
            XYZ rTopCorner = corners[1];

            Line line1 = Line.CreateUnbound(lBottomCorner, view.RightDirection);
            // The line from the lower-left corner to the right and the line from the upper-right
            // corner downward meet at the lower-right corner.
            Line line2 = Line.CreateUnbound(rTopCorner, view.UpDirection.Negate());

            // Stops if lines not intersect.
            XYZ interPoint = CurveIntersectionHelper.IntersectionPoint(line2, line1);
            if (interPoint == null)
            {
                return null!;
            }

            // Calculate by ratio.
            double occupiedByRight = interPoint.DistanceTo(lBottomCorner);
            double occupiedByUp = interPoint.DistanceTo(rTopCorner);

            // Example: fractions 0.25 and 0.5 with a visible width of 40 and height of 20 give the
            // lower-left corner plus 10 along the right direction, then plus 10 along the up
            // direction.
            XYZ secondFictitiousPoint = lBottomCorner + view.RightDirection.Normalize() * windowRelX * occupiedByRight;
            XYZ resultOriginalPoint = secondFictitiousPoint + view.UpDirection.Normalize() * windowRelY * occupiedByUp;

            return resultOriginalPoint;
        }

        /// <summary>
        /// Matches the open UIView by integer element id and returns null when no open view
        /// matches.
        /// </summary>
        private static UIView? GetUIViewForActiveView(UIDocument uidoc)
        {
            Autodesk.Revit.DB.View activeView = uidoc.ActiveGraphicalView;

            UIView uiView = uidoc.GetOpenUIViews().FirstOrDefault(v => v.ViewId.IntegerValue == activeView.Id.IntegerValue)!;

            return uiView;
        }
    }
}

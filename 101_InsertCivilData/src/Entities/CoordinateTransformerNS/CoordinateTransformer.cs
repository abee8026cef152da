/*
 * Converts a Revit model point to a screen pixel in the active view's window. It maps the point's
 * position between the view's zoom corners linearly onto the window rectangle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.CoordinateTransformerNS;
using System;
using System.Drawing;
using System.Linq;
using Point = System.Drawing.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;

namespace InsertCivilData.Entities.CoordinateTransformerNS
{
    internal class CoordinateTransformer : ICoordinateTransformer
    {
        public CoordinateTransformer()
        {
        }

        public Point FromRevitToScreenOnFloorPlans(UIDocument uiDoc, XYZ revitPoint)
        {
            View view = uiDoc.ActiveGraphicalView;

            UIView uiView = uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(view.Id));

            // If the active view has no open UI view, an empty point (0,0) is returned.
            if (uiView == null) return new Point();

            Rectangle screenCorners = uiView.GetWindowRectangle();

            Point bottomLeft = new Point(screenCorners.Left, screenCorners.Bottom);

            int screenWidth = screenCorners.Right - screenCorners.Left;
            int screenHeight = screenCorners.Bottom - screenCorners.Top;

            // corners[0] is used as the lower-left model corner and corners[1] as the upper-right
            // one.
            var corners = uiView.GetZoomCorners();
            XYZ revitBottomLeft = corners[0];
            XYZ revitCornerUpRight = corners[1];

            double revitWidth = revitCornerUpRight.X - revitBottomLeft.X;
            double revitHeight = revitCornerUpRight.Y - revitBottomLeft.Y;

            double deltaX = (revitPoint.X - revitBottomLeft.X) / revitWidth;
            double detlaY = (revitPoint.Y - revitBottomLeft.Y) / revitHeight;

            // Screen Y grows downward, so the Y fraction is subtracted from the bottom edge.
            // Example: zoom X runs from 0 to 100, the point's X is 25, and the window has Left 200
            // and width 800. That gives 200 + 0.25 * 800 = 400.
            return new Point((int)(bottomLeft.X + deltaX * screenWidth), (int)(bottomLeft.Y - detlaY * screenHeight));
        }
    }
}

/*
 * Converts a model point to screen pixels for the active graphical view. It scales the point's XY
 * position within the view's zoom corners onto the view window's rectangle.
 */
using System.Linq;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;

namespace InsertCivilData.Entities.CoordinateTransformerNS;

internal class CoordinateTransformer : ICoordinateTransformer
{
    public CoordinateTransformer()
    {
    }

    public Point FromRevitToScreenOnFloorPlans(UIDocument uiDoc, XYZ revitPoint)
    {
        View view = uiDoc.ActiveGraphicalView;
        UIView uiview = uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(view.Id));
        
        // If no open UI view matches the active view, the result is the point (0,0).
        if (uiview == null)
        {
            return new Point();
        }

        Rectangle rect = uiview.GetWindowRectangle();
        Point orig = new Point(rect.Left, rect.Bottom);
        var dX = rect.Right - rect.Left;
        var dY = rect.Bottom - rect.Top;
         
        var corners = uiview.GetZoomCorners();
        var p1 = corners[0];
        var p2 = corners[1];
        var dXRev = p2.X - p1.X;
        var dYRev = p2.Y - p1.Y;

        var x = (revitPoint.X - p1.X) / dXRev;
        var y = (revitPoint.Y - p1.Y) / dYRev;

        // Screen Y grows downward, so the scaled Y is subtracted from the window bottom. For
        // example, window 100–900 by 50–650, corners (0,0)-(80,60) and point (40,30) give
        // (500,350).
        var toRet = new Point((int)(orig.X + x * dX), (int)(orig.Y - y * dY));

        return toRet;
    }
}

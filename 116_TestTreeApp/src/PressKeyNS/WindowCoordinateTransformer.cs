/*
 * Maps a screen pixel position to a model point in the active graphical view. It finds the point's
 * fraction across the view's window rectangle, then steps that fraction of the visible width and
 * height, taken from the two zoom corners, away from the first corner along the view's right and
 * up directions. A point outside the window, or corner lines that do not meet, give null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TestTreeApp.PressKeyNS
{
    public static class WindowCoordinateTransformer
    {
        public static XYZ FromScreenToRevit(UIDocument uiDocument, System.Drawing.Point p)
        {
            var uiview = GetUIView(uiDocument);
            var view = uiDocument.ActiveGraphicalView;
            var rectangle = uiview.GetWindowRectangle();
            double percentX = (double) (p.X - rectangle.Left) / (rectangle.Right - rectangle.Left);
            if (percentX > 1 || percentX < 0) return null;
            // Screen Y grows downward, so Bottom exceeds Top and this fraction counts up from the
            // bottom edge: Top 100, Bottom 500, Y 400 gives (400-500)/(100-500) = 0.25.
            double percentY = (double) (p.Y - rectangle.Bottom) / (rectangle.Top - rectangle.Bottom);
            if (percentY > 1 || percentY < 0) return null;

            IList<XYZ> zoomCorners = uiview.GetZoomCorners();
            var zoom1 = zoomCorners[0];
            var zoom2 = zoomCorners[1];

            Line right = Line.CreateUnbound(zoom1, view.RightDirection);
            Line up = Line.CreateUnbound(zoom2, view.UpDirection.Negate());

            // The right-going line through the first corner meets the down-going line through the
            // second corner at a third corner, so a and b are the visible width and height.
            var result = GeometryIntersections.FindIntersectionPoint(up, right);
            if (result is null) return null;
            var a = result.DistanceTo(zoom1);
            var b = result.DistanceTo(zoom2);

            // With a 10 by 6 visible area, percentX 0.5 and percentY 0.25 give offsets of 5 right
            // and 1.5 up from the first corner.
            var q = (zoom1 + view.RightDirection.Normalize()*percentX*a + view.UpDirection.Normalize()*percentY*b);
            return q;
        }

        private static UIView GetUIView(UIDocument activeUIDocument)
        {
            View activeView = activeUIDocument.ActiveGraphicalView;

            var openUiViews = activeUIDocument.GetOpenUIViews();
            UIView result = openUiViews.FirstOrDefault(uiView =>
            {
                var a = uiView.ViewId  == activeView.Id;
                return a;
            });

            return result;
        }
    }
}

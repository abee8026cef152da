/*
 * Converts between Revit model coordinates and screen pixels for a view, and projects model points
 * onto planes along the view direction. Every conversion rebuilds the visible area as a rectangle
 * from the view's two zoom corners and its Right and Up directions, and IntersectRayWithPlane does
 * the plane projections for the other methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.Extensions;
using System.Linq;
using Point = System.Windows.Point;

namespace PointCloudAnalyzer.Model
{
    public static class CoordinationUtils
    {
        /// <summary>
        /// Distance, in model units, that TransformToRevitPoint moves a point toward the viewer
        /// before casting it back onto the elevation plane.
        /// </summary>
        public static double Far = 100000;
        public static List<XYZ> ProjectOnViewPlane(View view, List<XYZ> points)
        {
            try
            {
                var eyePosition = Autodesk.Revit.DB.DirectContext3D.DrawContext.GetCamera().EyePosition;
                var project = eyePosition + view.ViewDirection.Negate() * .1;
                List<XYZ> listPt = points.Select(pt => pt.ProjectOntoNormal(project, view.ViewDirection)).ToList();
                return listPt;
            }
            catch (Exception)
            {

            }
            // If any step throws, the caller gets its own list back unprojected.
            return points;
        }

        public static XYZ IntersectRayWithPlane(XYZ point, XYZ direction, XYZ normal, XYZ origin)
        {
            XYZ intersect = null;
            try
            {
                double den = normal.DotProduct(direction);

                // A ray parallel to the plane has no single hit, so null is returned.
                if (Math.Abs(den) < 0.000001) return null;

                // Solves normal·(point + direction·u) = normal·origin; u may be negative, so hits
                // behind the start point are returned too. Example: point (0,0,10), direction
                // (0,0,-1), plane z=2 gives u = (2−10)/−1 = 8 and a hit at (0,0,2).
                double u = (normal.DotProduct(origin) - normal.DotProduct(point)) / den;

                intersect = point + direction * u;
            }
            catch
            {

            }
            return intersect;
        }
        /// <summary>
        /// Projects the point along the view direction onto the
        /// horizontal plane at the given elevation.
        /// </summary>
        public static XYZ ProjectByViewDirection(XYZ sourcePoint, View view, double elevation)
        {
            // A null point or invalid view yields the input unchanged; a horizontal view direction
            // yields null from the intersection.
            return sourcePoint == null || view?.IsValidObject != true ? sourcePoint :
                   IntersectRayWithPlane(sourcePoint, view.ViewDirection.Negate(), XYZ.BasisZ, GeometryExtensions.WithZ(XYZ.Zero, elevation));
        }
        /// <summary>
        /// 从屏幕坐标到模型坐标
        /// </summary>
        public static XYZ TransformToRevitPoint(Document doc, UIView uiView, Point point, double? elevation = null)
        {
            Rectangle rectangle = uiView.GetWindowRectangle();
            // Fraction of the window width from its left edge; for Left 0, Right 200 and mouse X
            // 50 this is 0.25.
            double x = (point.X - rectangle.Left) / (rectangle.Right - rectangle.Left);//left mouse to left border
            // Points outside the view window give null.
            if (x > 1 || x < 0) return null;
            double y = (point.Y - rectangle.Bottom) / (rectangle.Top - rectangle.Bottom);//bottom mouse to bottom border
            if (y > 1 || y < 0) return null;

            IList<XYZ> zoomCorners = uiView.GetZoomCorners();// zoomed area Bounding
            XYZ first = zoomCorners.First(), last = zoomCorners.Last();
            View view = doc.GetElement(uiView.ViewId) as View;
            XYZ worldDirection = last.Subtract(first).Normalize();
            double angle = worldDirection.AngleTo(view.RightDirection);
            double length = first.DistanceTo(last);
            double verticalLength = Math.Sin(angle) * length;
            // The diagonal's component along the negated Up direction is removed from the last
            // corner, leaving the rectangle corner that shares the first corner's height, so toX
            // and toY become the visible width and height in model units.
            XYZ opposite = last + view.UpDirection.Negate() * verticalLength;//find the right right angle with angle between rightDirection and worldDirection
            double toX = opposite.DistanceTo(first);//calculate relative scale
            double toY = opposite.DistanceTo(last);//calculate relative scale
            XYZ location = first + view.RightDirection * x * toX + view.UpDirection * y * toY;

            if (elevation != null)
            {
                // Moving Far toward the viewer before casting back along the view direction lets
                // the ray reach the elevation plane from in front; the result is null when the
                // view direction is horizontal.
                XYZ revitDipPt = location + view.ViewDirection * Far;
                location = IntersectRayWithPlane(revitDipPt, view.ViewDirection.Negate(), XYZ.BasisZ, new XYZ(0, 0, (double)elevation));
            }
            return location;
        }
        /// <summary>
        /// from Revit Absolute Coordination to relate to ZoomCorner and then transform into which mouse to corners 
        /// then transform to window coordinate
        /// </summary>
        public static Point? TransformToScreenPoint(UIDocument uidoc, XYZ revitPoint)
        {
            if (uidoc?.ActiveGraphicalView?.IsValidObject != true) return null;
            // The open UIView that shows the active view supplies the zoom corners and window
            // rectangle.
            UIView uiView = uidoc.GetOpenUIViews().FirstOrDefault(uv => uv.ViewId == uidoc.ActiveGraphicalView?.Id);
            if (uiView?.IsValidObject != true) return null;
            return TransformToScreenPoint(uiView.GetZoomCorners(), uiView.GetWindowRectangle(), uidoc.ActiveGraphicalView, revitPoint);
        }
        public static Point TransformToScreenPoint(IList<XYZ> corners, Rectangle rectangle, View view, XYZ revitPoint)
        {
            XYZ worldDirection = corners.Last().Subtract(corners.First()).Normalize();
            double angle = worldDirection.AngleTo(view.RightDirection);
            double length = corners.First().DistanceTo(corners.Last());
            double verticalLength = Math.Sin(angle) * length;
            XYZ opposite = corners.Last() + view.UpDirection.Negate() * verticalLength;
            double toX = opposite.DistanceTo(corners.First());
            double toY = opposite.DistanceTo(corners.Last());
            double x = revitPoint.Subtract(corners.First()).DotProduct(view.RightDirection) / toX;
            // y is measured from the last corner, so points below it have a negative y and map
            // below rectangle.Top.
            double y = revitPoint.Subtract(corners.Last()).DotProduct(view.UpDirection) / toY;
            int width = Math.Abs(rectangle.Right - rectangle.Left);
            int height = Math.Abs(rectangle.Top - rectangle.Bottom);
            double screenX = rectangle.Left + x * width;
            double screenY = rectangle.Top - y * height;
            // Casting to int truncates the coordinates to whole pixels.
            return new Point((int)screenX, (int)screenY);
        }
    }
}

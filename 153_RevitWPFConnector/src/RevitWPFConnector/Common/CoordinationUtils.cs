/*
 * Converts between Revit model points and screen positions in a Revit view window, using the
 * view's zoom corners and its right and up directions. TransformToScreenPoint maps a model point
 * into a given WPF rectangle. TransformToRevitPoint maps a screen point back into the view plane
 * and can project it onto a horizontal plane through IntersectRayWithPlane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static System.Math;
using Point = System.Windows.Point;

namespace RevitWPFConnector.Common
{
    public static class CoordinationUtils
    {
        public static double Far = 100000.0;
        /// <returns>
        /// Возвращает wpfPointOfRevitPoint = точка на Экране.
        /// </returns>
        public static Point TransformToScreenPoint(IEnumerable<XYZ> corners, Rect rectangle, View view, XYZ revitPoint)
        {
            // The two zoom corners are treated as opposite corners of the view. The sine of the
            // diagonal's angle to RightDirection, times the diagonal length, gives the extent
            // along UpDirection. Stepping that far down from the last corner yields a third
            // corner, so distA is the extent along RightDirection and distB the one along
            // UpDirection. For example, corners (0,0,0) and (4,3,0), with Right along X and Up
            // along Y, give sine 0.6, distAC 3, newVertex (4,0,0), distA 4 and distB 3.
            var vectorAB = corners.Last().Subtract(corners.First()).Normalize();
            var angle = vectorAB.AngleTo(view.RightDirection);
            var distAB = corners.First().DistanceTo(corners.Last());
            var distAC = Sin(angle) * distAB;

            var newVertex = corners.Last() + view.UpDirection.Negate() * distAC;

            var distA = newVertex.DistanceTo(corners.First());
            var distB = newVertex.DistanceTo(corners.Last());

            // xPercent is measured from the first corner and yPercent from the last, so inside the
            // view yPercent runs from 0 down to -1, and subtracting it from Top moves down the
            // rectangle. With the corners above, point (2,0,0) gives xPercent 0.5 and yPercent -1.
            var xPercent = revitPoint.Subtract(corners.First()).DotProduct(view.RightDirection) / distA;
            var yPercent = revitPoint.Subtract(corners.Last()).DotProduct(view.UpDirection) / distB;

            var width = Abs(rectangle.Right - rectangle.Left);
            var height = Abs(rectangle.Top - rectangle.Bottom);

            var x = rectangle.Left + xPercent * width;
            var y = rectangle.Top - yPercent * height;

            var wpfPointOfRevitPoint = new Point(x, y);

            return wpfPointOfRevitPoint;
        }

        /// <summary>
        /// Returns the point where the ray intersects the plane along with the given point of the ray and its direction, the normal and point on plane.
        /// </summary>
        public static XYZ IntersectRayWithPlane(XYZ point, XYZ direction, XYZ normal, XYZ origin)
        {
            XYZ p = null;

            try
            {
                // assuming vectors are all normalized
                var denom = normal.DotProduct(direction);
                // A direction nearly parallel to the plane has no single hit, so null is returned.
                if (Abs(denom) < 1e-06)
                {
                    return null;
                }
                else
                {
                    // Solves normal·(point + t·direction) = normal·origin for t.
                    var t = (normal.DotProduct(origin) - normal.DotProduct(point)) / denom;
                    p = point + direction * t;
                }
            }
            catch
            {
                // ignored
            }

            return p;
        }

        public static XYZ TransformToRevitPoint(Document doc, UIView uiView, Point point, double? elevation = null)
        {
            var rectangle = uiView.GetWindowRectangle();

            var widthPercent = (point.X - rectangle.Left) / (rectangle.Right - rectangle.Left);
            // Points outside the view's window rectangle give null.
            if (widthPercent is > 1 or < 0)
                return null;

            var heightPercent = (point.Y - rectangle.Bottom) / (rectangle.Top - rectangle.Bottom);
            if (heightPercent is > 1 or < 0)
                return null;

            IList<XYZ> corners = new List<XYZ>();
            try
            { corners = uiView.GetZoomCorners(); }
            catch
            {
                // ignored
            }
            // Without zoom corners the point cannot be placed, so null is returned.
            if (!corners.Any()) return null;
            var leftTop = corners.First();
            var rightBottom = corners.Last();

            var view = doc.GetElement(uiView.ViewId) as View;

            var vectorAB = rightBottom.Subtract(leftTop).Normalize();
            var angle = vectorAB.AngleTo(view.RightDirection);
            var distAB = leftTop.DistanceTo(rightBottom);
            var distAC = Sin(angle) * distAB;

            var newVertex = rightBottom + view.UpDirection.Negate() * distAC;

            var distA = newVertex.DistanceTo(leftTop);
            var distB = newVertex.DistanceTo(rightBottom);

            var revitPoint = leftTop + view.RightDirection * widthPercent * distA + view.UpDirection * heightPercent * distB;
            if (elevation.HasValue)
            {
                // Starts Far units along ViewDirection and casts back, opposite to it, onto the
                // horizontal plane at the given elevation. The result is null when that ray is
                // parallel to the plane.
                var planeOrigin = revitPoint + view.ViewDirection * Far;

                revitPoint = IntersectRayWithPlane(planeOrigin, view.ViewDirection.Negate(), XYZ.BasisZ, new XYZ(0.0, 0.0, elevation.Value));
            }

            return revitPoint;
        }
    }
}

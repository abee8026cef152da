/*
 * Converts between screen pixels and Revit model coordinates and intersects lines with planes. The
 * view's model-space width and height are derived from the diagonal between the two zoom corners
 * and the view's right and up directions. ProjectPointToScreen maps a model point into the window
 * rectangle with them. ScreenToWorldPoint maps a pixel back onto the view plane and, when an
 * elevation is given, onto the horizontal plane at that height through PlaneLineIntersection,
 * starting the line FarPointScale along the view direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitWPFConnector.Common.Extensions;
using Point = System.Drawing.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

// ReSharper disable once CheckNamespace

internal static class CurveGeometry
{
    public static double FarPointScale=1000000;
    
    
    /// <summary>
    /// Euclidean distance in pixels: (0,0) to (3,4) gives 5.
    /// </summary>
    public static double PixelDistance(this Point x, Point y)
    {
        var  p=y.X-x.X;
        var q = y.Y - x.Y;
        return Math.Sqrt(p*p+q*q);
    }

    /// <summary>
    /// Computes intersection point of infinite line and infinite plane.
    /// </summary>
    /// <param name="pointOnLine">Any point on line</param>
    /// <param name="lineDirection">Line's direction expressed with vector</param>
    /// <param name="planeNormal">Normal of plane</param>
    /// <param name="pointOnPlane">Any point on plane</param>
    /// <returns>Returns <see langword="null"/> when there is no intersection point.</returns>
    public static XYZ PlaneLineIntersection(XYZ pointOnLine, XYZ lineDirection, XYZ planeNormal, XYZ pointOnPlane)
    {
        XYZ IntersectionPoint = null;
        // Exceptions from the vector math give null.
        try
        {
            var divisor = planeNormal.DotProduct(lineDirection);
            // A near-zero dot product means the line is parallel to the plane, so null is
            // returned.
            if (Math.Abs(divisor) < 0.000001) // Or = 0
                return null; // No intersection

            // t solves n·(p + t·d) = n·q; for p=(0,0,5), d=(0,0,-1) and the plane z=0 with normal
            // Z, t=5 and the point is (0,0,0).
            var t = (planeNormal.DotProduct(pointOnPlane) - planeNormal.DotProduct(pointOnLine)) / divisor;
            IntersectionPoint = pointOnLine + lineDirection * t; // Final point
        }
        catch (Exception)
        {
        }

        return IntersectionPoint;
    }

    /// <summary>
    /// Computes intersection point of line segment and infinite plane.
    /// </summary>
    /// <param name="startPointCurve">Start point of segment</param>
    /// <param name="endPointCurve">End point of segment</param>
    /// <param name="planeNormal">Normal of plane</param>
    /// <param name="pointOnPlane">Any point on plane</param>
    /// <returns>Returns <see langword="null"/> when there is no intersection point.</returns>
    public static XYZ SegmentPlaneIntersection(XYZ startPointCurve, XYZ endPointCurve, XYZ planeNormal,
        XYZ pointOnPlane)
        {
            var lineDirection = endPointCurve.Subtract(startPointCurve);
            var divisor = planeNormal.DotProduct(lineDirection);
            if (Math.Abs(divisor) < 0.000001) // Or = 0
                return null; // No intersection

            // t is the fraction along the segment; outside 0..1 the crossing lies beyond an end,
            // so null is returned. From (0,0,-1) to (0,0,1) with plane z=0, t=0.5 and the point is
            // (0,0,0).
            var t = planeNormal.DotProduct(pointOnPlane - startPointCurve) / divisor;
            if (t < 0 || t > 1)
                return null;

            var IntersectionPoint = startPointCurve + lineDirection * t; // Final point
            return IntersectionPoint;
        }

    public static Point ProjectPointToScreen(IList<XYZ> corners, Rectangle currentUIViewRectangle, View view, XYZ point)
    {
        var lastPoint = corners.Last();
        var firstPoint = corners.First();
        // The corners form a diagonal whose length times the sine of its angle to the right
        // direction is the view height: from (0,0,0) to (40,30,0) with Right=X and Up=Y, the
        // length is 50, the sine 0.6 and the height 30.
        var verticalFieldOfView = lastPoint.Subtract(firstPoint).Normalize();
        var angle_ab_angle_right =
            verticalFieldOfView.AngleTo(view.RightDirection);

        var verticalFieldOfViewLength = firstPoint.DistanceTo(lastPoint);
        var verticalFieldOfViewLength2 = Math.Sin(angle_ab_angle_right) * verticalFieldOfViewLength;

        // Dropping the last corner by that height gives the third corner, so lp1_ab is the width
        // (40 in the example) and lp1_ae the height (30).
        var p1 = lastPoint + view.UpDirection.Negate() * verticalFieldOfViewLength2;
        var lp1_ab = p1.DistanceTo(firstPoint);
        var lp1_ae = p1.DistanceTo(lastPoint);

        double deltaWidth = Math.Abs(currentUIViewRectangle.Right - currentUIViewRectangle.Left);
        double deltaHeight = Math.Abs(currentUIViewRectangle.Top - currentUIViewRectangle.Bottom);

        // The horizontal fraction is the point's offset from the first corner along Right over the
        // width: x=20 gives 0.5, which is pixel 400 in an 800-pixel window with Left 0.
        var dec2 = point.Subtract(firstPoint).DotProduct(view.RightDirection);
        var dec3 = dec2 / lp1_ab;
        
        double x1 = currentUIViewRectangle.Left + dec3 * deltaWidth;
        // The vertical offset is taken along Up from the last corner, scaled by the height, and
        // subtracted from Top; deltaHeight uses an absolute difference, so it is positive in
        // either order.
        var dec21 = point.Subtract(lastPoint).DotProduct(view.UpDirection);
        var dec31 = dec21 / lp1_ae;

        double y1 = currentUIViewRectangle.Top - dec31 * deltaHeight;
        // Casting to int truncates toward zero.
        var p = new Point((int)x1, (int)y1);

        return p;
    }

    public static XYZ ScreenToWorldPoint(Document doc, UIView uiView, Point screenPoint, double? elevation)
    {
        bool flag;
        Point inpWindowCrds;
        double normalX;
        double normalY;

        IList<XYZ> zoomCorners;
        XYZ point2, gp1, gp2;
        double dec12, dec13, dec14, v1_normalized_angle_alpha;
        View view;
        XYZ result;
        XYZ topLeft;
        inpWindowCrds = screenPoint;
        var currentUIViewRectangle = uiView.GetWindowRectangle();


        // A pixel outside the window on X gives null; the same holds on Y below, where the
        // fraction runs from 0 at Bottom to 1 at Top.
        normalX = (double)(inpWindowCrds.X - currentUIViewRectangle.Left) /
                  (currentUIViewRectangle.Right - currentUIViewRectangle.Left);
        if (normalX > 1 || normalX < 0)
            return null;

        normalY = (double)(inpWindowCrds.Y - currentUIViewRectangle.Bottom) /
                  (currentUIViewRectangle.Top - currentUIViewRectangle.Bottom);
        if (normalY > 1 || normalY < 0)
            return null;

        zoomCorners = new List<XYZ>();
        try
        {
            // If the zoom corners can't be read, the list stays empty and null is returned.
            zoomCorners = uiView.GetZoomCorners();
        }
        catch
        {
        }

        if (!zoomCorners.Any())
            return null;
        topLeft = zoomCorners.First();
        gp1 = topLeft;
        gp2 = zoomCorners.Last();
        view = doc.GetElement(uiView.ViewId) as View;
        var p0 = gp2.Subtract(gp1).Normalize();
        v1_normalized_angle_alpha = p0.AngleTo(view.RightDirection);
        dec12 = gp1.DistanceTo(gp2);
        // Same width and height derivation as ProjectPointToScreen; dec13 first holds the height
        // and is then reused for the width.
        dec13 = Math.Sin(v1_normalized_angle_alpha) * dec12;

        point2 = gp2 + view.UpDirection.Negate() * dec13;
        dec13 = point2.DistanceTo(gp1);
        dec14 = point2.DistanceTo(gp2);
        // A point on the view plane through the first corner, offset by the pixel fractions of the
        // width and height.
        result = gp1 + view.RightDirection * normalX * dec13 + view.UpDirection * normalY * dec14;
        flag = elevation != null;

        if (flag)
        {
            // The point is pushed FarPointScale along the view direction, and a line back along
            // the opposite direction is cut with the horizontal plane at the given elevation. The
            // result is then passed through Flat with that elevation.
            var p = result + view.ViewDirection * FarPointScale;

            result = CurveGeometry.PlaneLineIntersection(p, view.ViewDirection.Negate(), XYZ.BasisZ,
                new XYZ(0, 0, elevation.Value));
            result = result.Flat((double)elevation);
        }

        return result;
    }
}

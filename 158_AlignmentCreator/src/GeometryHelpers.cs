/*
 * Geometry helpers for picking and drawing in a Revit view. A line–plane solve feeds
 * ScreenToWorldPoint, which maps a mouse position through the view's window rectangle and zoom
 * corners onto the view plane and optionally onto a horizontal plane at a given height.
 * ProjectToViewPlane does the reverse mapping to screen pixels. The DirectContext3D helpers move
 * points onto a plane just in front of the current camera, and the side tests report which side of
 * a plane a point lies on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

internal static class GeometryHelpers
{
    /// <summary>
    /// Public mutable offset shared by all callers, used to start a ray far out along the view
    /// direction before casting it back.
    /// </summary>
    public static double FarDistance = 1e+06;

    #region PICK POINT CONVERTION
    public static double PointDistance(this Point p1, Point p2)
    {
        double deltaX = p2.X - p1.X;
        double deltaY = p2.Y - p1.Y;
        double distance = System.Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        return distance;
    }

    /// <summary>
    /// The third argument acts as the plane normal and the fourth as a point on the plane, so
    /// factor = n·(p − ep1) / n·d. Example: ep1 (0,0,10), direction (0,0,-1), normal (0,0,1), plane
    /// point (0,0,2) gives numerator -1, factor 8 and result (0,0,2). Returns null when the line is
    /// within 1e-6 of parallel or when anything throws.
    /// </summary>
    public static XYZ LinePlaneIntersection(XYZ ep1, XYZ direction1, XYZ ep2, XYZ direction2)
    {
        XYZ resultPoint = null;
        try
        {
            double numerator = ep2.DotProduct(direction1);
            if (System.Math.Abs(numerator) < 1e-6)
                return null;
            double factor = (ep2.DotProduct(direction2) - ep2.DotProduct(ep1)) / numerator;
            resultPoint = ep1 + direction1 * factor;
        }
        catch (Exception) {  }

        return resultPoint;
    }

    /// <summary>
    /// The factor runs from 0 at the first point to 1 at the second, so hits outside [0,1] are off
    /// the segment: endpoints at z 0 and 10 against the plane z=4 give 0.4, and against z=12 they
    /// give 1.2, which returns null.
    /// </summary>
    public static XYZ SegmentPlaneIntersection(XYZ linePoint1, XYZ linePoint2, XYZ planeNormal, XYZ planePoint)
    {
        XYZ lineDirection = linePoint2 - linePoint1;
        double denominator = planeNormal.DotProduct(lineDirection);

        if (System.Math.Abs(denominator) < 1e-6)
            return null;

        double factor = planeNormal.DotProduct(planePoint - linePoint1) / denominator;
        if (factor < 0 || factor > 1)
            return null;

        XYZ intersectionPoint = linePoint1 + lineDirection * factor;
        return intersectionPoint;
    }

    /// <summary>
    /// Treats the first and last entries as lower-left and upper-right view corners. The view
    /// height is sin(angle)·diagonal: a diagonal from (0,0) to (4,3) with right along X gives
    /// length 5, sin 0.6, height 3, point4 (4,0) and width 4. The point's offsets along right and
    /// up, divided by these sizes, scale the window rectangle, and the result is truncated to whole
    /// pixels.
    /// </summary>
    public static Point ProjectToViewPlane(IList<XYZ> curveLine, Rectangle wr, View v, XYZ fewPoint)
    {
        XYZ point3 = (curveLine.Last().Subtract(curveLine.First())).Normalize();
        double angle = point3.AngleTo(v.RightDirection);
        double line1Length = curveLine.First().DistanceTo(curveLine.Last());
        double projLength1 = System.Math.Sin(angle) * line1Length;
        XYZ point4 = curveLine.Last() + v.UpDirection.Negate() * projLength1;
        double p1ToP2 = point4.DistanceTo(curveLine.First());
        double p2ToP3 = point4.DistanceTo(curveLine.Last());
        double xFactor = fewPoint.Subtract(curveLine.First()).DotProduct(v.RightDirection) / p1ToP2;
        double yFactor = fewPoint.Subtract(curveLine.Last()).DotProduct(v.UpDirection) / p2ToP3;

        double xDistance = System.Math.Abs(wr.Right - wr.Left);
        double yDistance = System.Math.Abs(wr.Top - wr.Bottom);

        double widthScreenPoint = wr.Left + xFactor * xDistance;
        double heightScreenPoint = wr.Top - yFactor * yDistance;

        var screenPoint = new Point((int)widthScreenPoint, (int)heightScreenPoint);
        return screenPoint;
    }

    public static XYZ ScreenToWorldPoint(Document doc, UIView uiView, Point mousePos, double? flatZ)
    {
        var wR = uiView.GetWindowRectangle();

        double xFactor = (double)(mousePos.X - wR.Left) / (wR.Right - wR.Left);
        if (xFactor > 1 || xFactor < 0) return null;

        double yFactor = (double)(mousePos.Y - wR.Bottom) / (wR.Top - wR.Bottom);
        if (yFactor > 1 || yFactor < 0) return null;

        IList<XYZ> zoomCorners = new List<XYZ>();
        // A failure here leaves the list empty, which the next line turns into null.
        try { zoomCorners = uiView.GetZoomCorners(); }
        catch (Exception) { }
        if (!zoomCorners.Any()) return null;

        var cLeftBot = zoomCorners.First();
        var cRightTop = zoomCorners.Last();

        var v = doc.GetElement(uiView.ViewId) as View;
        var point3 = (cRightTop.Subtract(cLeftBot)).Normalize();
        double angle = point3.AngleTo(v.RightDirection);
        double line1Length = cLeftBot.DistanceTo(cRightTop);
        double projLength1 = System.Math.Sin(angle) * line1Length;
        XYZ point4 = cRightTop + v.UpDirection.Negate() * projLength1;
        double p1ToP2 = point4.DistanceTo(cLeftBot);
        double p2ToP3 = point4.DistanceTo(cRightTop);

        // Width and height come from the zoom corners as in ProjectToViewPlane; the point steps
        // from the lower-left corner by the screen fractions within the plane of those corners.
        var globalPoint = cLeftBot + v.RightDirection * xFactor * p1ToP2 + v.UpDirection * yFactor * p2ToP3;


        if (flatZ != null)
        {
            // Casts a ray from far along ViewDirection back through the point onto the horizontal
            // plane at flatZ.
            var point1 = globalPoint + v.ViewDirection * FarDistance;
            globalPoint = LinePlaneIntersection(point1, v.ViewDirection.Negate(), XYZ.BasisZ, new XYZ(0, 0, (double)flatZ));
            globalPoint = AlignmentCreator.Extensions.GeneralExtensions.Flat(globalPoint, (double)flatZ);
        }
        return globalPoint;
    }

	public static ObjectSnapTypes DefaultSnapTypes()
    {
        return ObjectSnapTypes.Midpoints | ObjectSnapTypes.Nearest |
               ObjectSnapTypes.WorkPlaneGrid | ObjectSnapTypes.Intersections |
               ObjectSnapTypes.Centers | ObjectSnapTypes.Perpendicular |
               ObjectSnapTypes.Tangents | ObjectSnapTypes.Quadrants |
               ObjectSnapTypes.Points;
    }

	#endregion

	#region DIRECT CONTEXT 3
    public static List<XYZ> TransformPointsToView(View view, List<XYZ> points)
    {
        try
        {
            var cameraLocation = Autodesk.Revit.DB.DirectContext3D.DrawContext.GetCamera().EyePosition;
            var planePoint = cameraLocation + (view.ViewDirection.Negate() * 0.1);

            // Each point is mapped on its own; if anything throws, the input list is returned
            // unchanged.
            var flattenPoints = points.Select(n => IntersectViewRay(view, n)).ToList();
            return flattenPoints;
        }
        catch (Exception e) { }

        return points;
    }

    public static XYZ IntersectViewRay(View view, XYZ point3D)
    {
        try
        {
            // The target plane sits 0.1 units from the camera eye, opposite ViewDirection and
            // facing along it. Each point moves parallel to ViewDirection onto that plane, and any
            // exception yields null.
            var cameraLocation = Autodesk.Revit.DB.DirectContext3D.DrawContext.GetCamera().EyePosition;
            var planePoint = cameraLocation + (view.ViewDirection.Negate() * 0.1);

            var interPoint = LinePlaneIntersection(point3D, view.ViewDirection,
                                   view.ViewDirection, planePoint);

            return interPoint;
        }
        catch { }

        return null;
    }

    /// <summary>
    /// Only the sign matters, so the normal need not be unit length, and points exactly on the
    /// plane give false. Example: origin (0,0,0), normal (0,0,2) and point (5,5,1) give 2, so the
    /// result is true.
    /// </summary>
    public static bool IsOnPositiveSide(XYZ origin, XYZ normalVector, XYZ point)
    {
        // Calculate the dot product between the normal vector and the vector from the origin to the point
        double dotProduct = normalVector.DotProduct(point - origin);

        // Check if the dot product is greater than 0
        return dotProduct > 0;
    }

    public static bool IsAbovePlane(Plane plane, XYZ point)
    {
        // Calculate the dot product between the normal vector and the vector from the origin to the point
        double dotProduct = plane.Normal.DotProduct(point - plane.Origin);

        // Check if the dot product is greater than 0
        return dotProduct > 0;
    }
    #endregion
}

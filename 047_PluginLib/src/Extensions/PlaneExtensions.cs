/*
 * Plane helpers that map plane UV coordinates to model points and project points and curves onto a
 * plane.
 */
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static class PlaneExtensions
    {
        public static XYZ ToFootPlanePoint(this Plane plane, UV pt)
        {
            // Builds the point from the origin plus U along XVec and V along YVec.
            var xyz = plane.Origin + plane.XVec.Multiply(pt.U) + plane.YVec.Multiply(pt.V);
            return xyz;
        }

        public static XYZ GetProjectPoint(this Plane pl, XYZ pt)
        {
            pl.Project(pt, out var pLinProj, out _);
            var projectPt = pl.ToFootPlanePoint(pLinProj);

            return projectPt;
        }

        public static double GetProjectionDistance(this Plane pl, XYZ pt)
        {
            pl.Project(pt, out _ , out var double1);

            return double1;
        }

        public static Curve GetProjectCurve(this Plane pl, Curve curve)
        {
            // Lines and arcs are rebuilt from their projected endpoints, and arcs also from their
            // projected midpoint. Other curve types come back unprojected.
            if (curve is Line ln)
            {
                var pt1 = pl.GetProjectPoint(curve.GetEndPoint(0));
                var pt2 = pl.GetProjectPoint(curve.GetEndPoint(1));
                return Line.CreateBound(pt1, pt2);
            }

            // An arc tilted to the plane projects to an ellipse, which the three-point arc only
            // approximates.
            if (curve is Arc arc)
            {
                var pt1 = pl.GetProjectPoint(arc.GetEndPoint(0));
                var pt2 = pl.GetProjectPoint(arc.GetEndPoint(1));
                var pt3 = pl.GetProjectPoint(arc._GetMid());
                return Arc.Create(pt1, pt2, pt3);
            }

            return curve;
        }
    }
}

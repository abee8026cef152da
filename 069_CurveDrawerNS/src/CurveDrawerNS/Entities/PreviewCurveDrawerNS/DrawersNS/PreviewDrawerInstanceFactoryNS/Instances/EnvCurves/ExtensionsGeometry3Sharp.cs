/*
 * Converts between Revit XYZ points and g3 2D vectors, dropping Z and rounding each coordinate to
 * six decimals by default. It also turns g3 arcs and HermiteSpline2d curves into Revit curves.
 * Inputs Revit cannot build from give null rather than an exception.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Linq;

namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.EnvCurves
{
    public static class ExtensionsGeometry3Sharp
    {
        /// <summary>
        /// Z is discarded; with the default rounding, X = 1.23456789 becomes 1.234568.
        /// </summary>
        public static Vector2d ToVector(this XYZ point, int roundValue = 6)
        {
            return new Vector2d(Math.Round(point.X, roundValue), Math.Round(point.Y, roundValue));
        }

        /// <summary>
        /// The result always lies in the Z = 0 plane.
        /// </summary>
        public static XYZ ToXYZ(this Vector2d vector, int roundValue = 6)
        {
            return new XYZ(Math.Round(vector.x, roundValue), Math.Round(vector.y, roundValue), 0);
        }

        public static Arc? ToRevitArc(this Arc2d arc)
        {
            var p0 = arc.P0.ToXYZ();
            var p1 = arc.P1.ToXYZ();
            var mid = arc.SampleT(0.5).ToXYZ();

            // Arc.Create needs three distinct points. Coinciding ends, as with a full circle, or a
            // midpoint on an end give null instead of a Revit exception. Any other creation
            // failure is also turned into null.
            if (p0.IsAlmostEqualTo(p1) || p0.IsAlmostEqualTo(mid) || p1.IsAlmostEqualTo(mid))
                return null;

            try
            {
                return Arc.Create(p0, p1, mid);
            }
            catch (Exception)
            {
                return null;
            }
        }


        public static HermiteSpline? ToRevitHermiteSpline(this BralaVik.Curves.Spirals.HermiteSpline2d hermiteSpline)
        {
            // Points are flattened and rounded by ToXYZ before the Distinct(3) filter. If fewer
            // than two points remain, no spline is built.
            var points = hermiteSpline.Points.Select(pt => pt.ToXYZ()).Distinct(3).ToList();

            if (points.Count < 2)
                return null;

            var spline = HermiteSpline.Create(points, hermiteSpline.IsClosed);

            return spline;
        }
        /// <summary>
        /// Curves shorter than GeometryHelpers.tolerance give null. Only Arc2d and HermiteSpline2d
        /// are converted; any other curve type returns null.
        /// </summary>
        public static Autodesk.Revit.DB.Curve? ToRevitCurve(this IParametricCurve2d curve)
        {
            if (curve.ArcLength < GeometryHelpers.tolerance)
                return null;

            if (curve is Arc2d arc)
                return arc.ToRevitArc();

            if (curve is BralaVik.Curves.Spirals.HermiteSpline2d hermite)
                return hermite.ToRevitHermiteSpline();

            return null;
        }

        /// <summary>
        /// Both endpoints pass through ToVector, so the line's Z is lost and X and Y are rounded to
        /// six decimals.
        /// </summary>
        public static Segment2d ToSegment(this Line line)
        {
            var pt0 = line.GetEndPoint(0);
            var pt1 = line.GetEndPoint(1);

            // Векторы Geometry3Sharp
            return new Segment2d(pt0.ToVector(), pt1.ToVector());
        }
    }
}

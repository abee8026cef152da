/*
 * Extension methods that convert between Revit geometry and geometry3Sharp 2D types. Points are
 * flattened to XY and rounded, and Revit curves come back in the Z = 0 plane. ToRevitCurve is the
 * entry point for curves: it drops near-zero-length input and sends arcs and Hermite splines to
 * their converters. Any curve that cannot be built comes back as null, so callers must check for
 * null.
 */
using Autodesk.Revit.DB;
using BralaVik.Curves.Spirals;
using g3;
using System;
using System.Linq;

namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.EnvCurves
{
    public static class ExtensionsGeometry3Sharp
    {
        /// <summary>
        /// Drops Z and rounds X and Y to roundValue decimals. Example: (1.23456789, 2, 5) becomes
        /// (1.234568, 2).
        /// </summary>
        public static Vector2d ToVector(this XYZ point,int roundValue=6)
        {
            return new Vector2d(Math.Round(point.X, roundValue), Math.Round(point.Y, roundValue));
        }

        /// <summary>
        /// Rounds both coordinates and places the point on Z = 0.
        /// </summary>
        public static XYZ ToXYZ(this Vector2d vector, int roundValue=6)
        {
            return new XYZ(Math.Round(vector.x, roundValue), Math.Round(vector.y, roundValue) , 0);
        }

        public static Arc ToRevitArc(this Arc2d arc)
        {
            XYZ p0 = arc.P0.ToXYZ();
            XYZ p1 = arc.P1.ToXYZ();
            // The Revit arc is defined by its two endpoints plus the point at parameter 0.5.
            // Arc.Create takes the two ends first, then a point on the arc.
            XYZ p_mid = arc.SampleT(0.5).ToXYZ();

            // 세 점이 너무 근접한지 검사 (Arc.Create 호출 전)
            if (p0.IsAlmostEqualTo(p1) || p0.IsAlmostEqualTo(p_mid) || p1.IsAlmostEqualTo(p_mid))
            {
                return null;
            }

            try
            {
                // Arc.Create(XYZ, XYZ, XYZ) 직접 호출
                Arc revitArc = Arc.Create(p0, p1, p_mid);

                // Create 성공 시 반환. 추가적인 유효성 검증은 사용자 코드에서 진행 가능.
                return revitArc;
            }
            catch (Exception)
            {
                // 점들이 일직선상에 있는 경우 등 생성 실패 시 null 반환
                return null;
            }
        }

        /// <summary>
        /// Duplicate control points are removed before creation, and fewer than two remaining
        /// points yields null instead of a spline. The closed flag is passed through unchanged.
        /// </summary>
        public static HermiteSpline ToRevitHermiteSpline(this HermiteSpline2d hermiteSpline)
        {
            var controlPoints = PointListUtils.RemoveDuplicates(hermiteSpline.Points.Select(vec => vec.ToXYZ()), 3);

            if (controlPoints.Count < 2)
            {
                return null;
            }


            return HermiteSpline.Create(controlPoints, hermiteSpline.IsClosed);
        }


        /// <summary>
        /// Curves shorter than GeometryConstants.Tolerance, and any type other than Arc2d or
        /// HermiteSpline2d, return null.
        /// </summary>
        public static Curve ToRevitCurve(this IParametricCurve2d curve)
        {
            if (curve.ArcLength < GeometryConstants.Tolerance)
            {
                return null;
            }
            else if(curve is Arc2d arc2d)
            {
                return ToRevitArc(arc2d);
            }
            else if(curve is HermiteSpline2d hermiteSpline2d)
            {
                return ToRevitHermiteSpline(hermiteSpline2d);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a Revit line to a 2D segment; both endpoints lose Z and are rounded to 6
        /// decimals.
        /// </summary>
        public static Segment2d ToSegment(this Line line)
        {
            var p1 = line.GetEndPoint(0);
            var p2 = line.GetEndPoint(1);
            Segment2d segment = new Segment2d(p1.ToVector(), p2.ToVector());
            return segment;
        }
    }
}

/*
 * Geometry helpers for Revit XYZ points and vectors: translation, conversion to and from double
 * lists, axis-aligned Outline boxes, line and arc construction, projection and tolerance
 * comparison. The Outline builders share one approach, taking per-axis minima and maxima of a
 * point set, and several chain through AddAx, _MoveXyzByVector and GetOutlineByPoints. No method
 * keeps state between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace PluginLib.Extensions
{
    public static class XyzExtensions
    {
        /// <summary>
        /// Returns p1 + lenX * vec without normalizing vec, e.g. (1,1,0) with vec (2,0,0) and lenX
        /// 3 gives (7,1,0).
        /// </summary>
        public static XYZ MoveXyzByVector(this XYZ p1, XYZ vec, double lenX = 1)
        {
            XYZ result = new XYZ(p1.X + lenX * vec.X, p1.Y + lenX * vec.Y, p1.Z + lenX * vec.Z);
            return result;
        }

        public static List<double> ToList(this XYZ p)
        {
            return p == null ? null : new List<double> { p.X, p.Y, p.Z };
        }

        /// <summary>
        /// Null stays null; a list shorter than three entries throws.
        /// </summary>
        public static XYZ ToXYZ(this List<double> p)
        {
            return p == null ? null : new XYZ(p[0], p[1], p[2]);
        }

        public static Outline _GetBoxAround(this XYZ pt, double extends)
        {
            // Spans pt minus extends to pt plus extends on each axis, e.g. origin with 2 gives
            // (-2,-2,-2) to (2,2,2).
            List<XYZ> pts = new List<XYZ> { pt, pt.AddAx(extends, extends, extends), pt.AddAx(-extends, -extends, -extends) };
            Outline outLine = pts.GetOutlineByPoints();
            return outLine;
        }

        public static Line _ToLine(this IEnumerable<XYZ> pts, XYZ direction)
        {
            // The nearest point to a far reference along direction becomes the start and the
            // farthest the end, e.g. (0,0,0) and (5,0,0) with direction (1,0,0) give (5,0,0) to
            // (0,0,0).
            XYZ first = pts.FirstOrDefault() + direction * 10000.0;
            IEnumerable<XYZ> points = pts.OrderBy(b => b.DistanceTo(first));
            Line result = Line.CreateBound(points.FirstOrDefault(), points.LastOrDefault());

            return result;
        }

        public static bool IsAboveDir(this XYZ wallDir)
        {
            // Rounding to one decimal lets tiny negatives count as zero: (-0.04,1,0) gives false,
            // (-0.06,1,0) gives true.
            if (System.Math.Round(wallDir.X, 1) < 0 || System.Math.Round(wallDir.Y, 1) < 0 ||
                System.Math.Round(wallDir.Z, 1) < 0) return true;
            return false;
        }

        public static XYZ AddAx(this XYZ p, double x = 0, double y = 0, double z = 0)
        {
            XYZ pt2 = p.Add(new XYZ(x, y, z));
            return pt2;
        }

        public static Line CreateLineFromPoint(this XYZ p1, XYZ dir, double lenth = 3, bool doubleDir = false)
        {
            Line resultLine;
            // With doubleDir the line is centered on p1, otherwise it starts there; origin, dir
            // (1,0,0), lenth 3 gives (-3,0,0) to (3,0,0) or (0,0,0) to (3,0,0).
            if (doubleDir)
            {
                var line1End = p1._MoveXyzByVector(dir, lenth);
                var line1Start = p1._MoveXyzByVector(dir, -lenth);
                resultLine = Line.CreateBound(line1Start, line1End);
            }
            else
            {
                XYZ line1End = p1._MoveXyzByVector(dir, lenth);
                resultLine = Line.CreateBound(p1, line1End);
            }

            return resultLine;
        }

        public static XYZ ProjectOnPlane(this XYZ xyz, Plane pl)
        {
            // The UV from Project is passed to ToFootPlanePoint; the distance is discarded.
            pl.Project(xyz, out UV uv, out _);
            XYZ outXYZ = pl.ToFootPlanePoint(uv);
            return outXYZ;
        }

        public static XYZ DirectionTo(this XYZ p1, XYZ p2)
        {
            // Points from p2 toward p1, e.g. p1 (0,0,0), p2 (2,0,0) gives (-1,0,0).
            XYZ result = (p1 - p2).Normalize();
            return result;
        }

        public static bool EqualsXyz(this XYZ p1, XYZ p2, double toler = 0.01)
        {
            // Each axis must differ by strictly less than toler, so with 0.01 a gap of 0.005
            // matches and 0.01 does not.
            return System.Math.Abs(p1.X - p2.X) < toler && System.Math.Abs(p1.Y - p2.Y) < toler && System.Math.Abs(p1.Z - p2.Z) < toler;
        }

        public static Outline GetOutlineByPoints(this IEnumerable<XYZ> pts)
        {
            return GetOutlineByPoints(pts.ToArray());
        }

        public static Outline CreateBBInPt(this XYZ p, double size)
        {
            var outLine1 = new Outline(p.Add(new XYZ(-size, -size, -size)), p.Add(new XYZ(size, size, size)));

            return outLine1;
        }

        public static Outline GetOutlineByPoints(params XYZ[] pts)
        {
            var pts1 = pts.ToList();
            // Each axis is sorted separately, so corners need not be input points: (1,5,0) and
            // (3,2,4) give (1,2,0) to (3,5,4); empty input makes First throw.
            var minX = pts1.OrderBy(b => b.X).Select(b => b.X).ToList();
            var minY = pts1.OrderBy(b => b.Y).Select(b => b.Y).ToList();
            var minZ = pts1.OrderBy(b => b.Z).Select(b => b.Z).ToList();

            var outLine1 = new Outline(new XYZ(minX.First(), minY.First(), minZ.First()), new XYZ(minX.Last(), minY.Last(), minZ.Last()));

            return outLine1;
        }

        public static Outline OutlinInPoint(this XYZ pt)
        {
            // The unit diagonal offsets pt by about 0.577 per axis, giving a cube of side about
            // 1.155.
            XYZ dir = new XYZ(1, 1, 1).Normalize();
            var pts = new List<XYZ> { pt._MoveXyzByVector(dir), pt._MoveXyzByVector(dir.Negate()) };


            var minX = pts.OrderBy(b => b.X).Select(b => b.X).ToList();
            var minY = pts.OrderBy(b => b.Y).Select(b => b.Y).ToList();
            var minZ = pts.OrderBy(b => b.Z).Select(b => b.Z).ToList();

            var outLine1 = new Outline(new XYZ(minX.First(), minY.First(), minZ.First()), new XYZ(minX.Last(), minY.Last(), minZ.Last()));

            return outLine1;
        }

        public static XYZ Midpoint(this XYZ p, XYZ q)
        {
            XYZ m = p + (0.5 * (q - p));

            return m;
        }

        public static XYZ _MoveXyzByVector(this XYZ p1, XYZ vec, double lenX = 1)
        {
            XYZ result = new XYZ(p1.X + lenX * vec.X, p1.Y + lenX * vec.Y, p1.Z + lenX * vec.Z);
            return result;
        }

        public static XYZ Round(this XYZ p, int round = 10)
        {
            XYZ result = new XYZ(System.Math.Round(p.X, round), System.Math.Round(p.Y, round), System.Math.Round(p.Z, round));
            return result;
        }

        public static XYZ To2D(this XYZ xyz)
        {
            var outXyz = new XYZ(xyz.X, xyz.Y, 0);

            return outXyz;
        }

        public static List<double> ToVector(this XYZ p, int round = 0)
        {
            // Zero or negative round returns raw coordinates.
            return round > 0 ? new List<double> { p.X.RoundTo(round), p.Y.RoundTo(round), p.Z.RoundTo(round) } : new List<double> { p.X, p.Y, p.Z };
        }

        public static List<double> ToVector(this UV p)
        {
            return new List<double> { p.U, p.V };
        }

        public static XYZ UpTo(this XYZ p, double z)
        {
            return new XYZ(p.X, p.Y, z);
        }

        public static XYZ GetSlope(XYZ planeNormale)
        {
            XYZ firstCopyOfPlane;
            try
            {
                // Projects a 1000-unit line along the normal onto the horizontal plane, then
                // projects its end onto the plane with that normal, and returns the direction from
                // the origin to that point.
                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
                Plane firstCopy = Plane.CreateByNormalAndOrigin(planeNormale, XYZ.Zero);
                Line lineZero = XyzExtensions.CreateLineFromPoint(XYZ.Zero, planeNormale, 1000);
                Line projectCurve = plane.GetProjectCurve(lineZero);
                XYZ projectPoint = firstCopy.GetProjectPoint(projectCurve.GetEndPoint(1));

                Line lineLast = Line.CreateBound(XYZ.Zero, projectPoint);
                firstCopyOfPlane = lineLast.Direction();
            }
            catch (System.Exception)
            {
                firstCopyOfPlane = XYZ.Zero;
            }


            return firstCopyOfPlane;
        }

        public static Arc CreateArc(this XYZ pt, double rad, XYZ normal = null)
        {
            // The angles 0 to 2π request a full circle of radius rad around pt.
            if (normal == null) normal = XYZ.BasisZ;
            Plane plane = Plane.CreateByNormalAndOrigin(normal, pt);
            Arc arc = Arc.Create(plane, rad, 0, 2 * System.Math.PI);

            return arc;
        }
    }
}

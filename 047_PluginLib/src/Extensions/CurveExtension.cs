/*
 * Extension methods over Revit curves, lines, arcs, curve arrays and curve elements that split,
 * extend, project, compare and relocate curves, and measure distances between them. They also
 * order loose curves into continuous outlines. The outline path runs NormilizeCouture on an
 * enumerable, which copies it to a list, then the list overload, then SortCounture. SortCounture
 * finds a start at the lowest point, chains by nearest end point and drains its list through Pop,
 * PopIf and PopAt. The list overload then replaces near-zero curves and snaps small gaps between
 * neighbours. Most helpers build on Direction, Midpoint, HavePoint and ExtendLine. SortCounture,
 * SimpleNormilizeCouture and Midpoint change the objects passed in.
 */
using Autodesk.Revit.DB;
using PluginLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Geo = MathNet.Spatial.Euclidean;

namespace PluginLib.Extensions
{
    public static partial class CurveExtension
    {
        /// <summary>
        /// For a line, a plane is built with the line's direction as its normal, so the plane's
        /// YVec is some vector perpendicular to the line. For any other curve, the normal of the
        /// plane through the first three tessellated points is used, so those three points must not
        /// be collinear.
        /// </summary>
        private static XYZ GetNormal(Curve a)
        {
            XYZ n;

            if (a is Line aLine)
            {
                var f = Plane.CreateByNormalAndOrigin(aLine.Direction, aLine.GetEndPoint(0));
                n = f.YVec;
            }
            else
            {
                var trs = a.Tessellate();
                var f = Plane.CreateByThreePoints(trs[0], trs[1], trs[2]);
                n = f.Normal;
            }

            return n;
        }

        /// <summary>
        /// Trace: rad = R·π and l = 2π / rad · step, which reduces to 2·step / R radians; with R =
        /// 2 and step = 1, l = 1 radian. The start of the copy rotated by -l and the end of the
        /// copy rotated by +l become the new ends. The original start point lies between them and
        /// is passed as the point the arc must pass through.
        /// </summary>
        private static Curve CreateArcCurve(Arc a, double step)
        {
            var rad = a.Radius * Math.PI;
            var l = 2 * Math.PI / rad * step;

            var tr1 = Transform.CreateRotationAtPoint(a.Normal, -l, a.Center);
            var tr2 = Transform.CreateRotationAtPoint(a.Normal, l, a.Center);

            var pt1 = a.CreateTransformed(tr1).GetEndPoint(0);
            var pt2 = a.CreateTransformed(tr2).GetEndPoint(1);

            var cr = Arc.Create(pt1, pt2, a.GetEndPoint(0));
            return cr;
        }

        public static double DistanceBetweenLine(this Curve l1, Curve l2)
        {
            var pt1 = l1.Project(l2.GetEndPoint(0)).XYZPoint;
            var pt2 = l2.Project(pt1).XYZPoint;

            var l = pt1.DistanceTo(pt2);

            pt1 = l1.Project(l2.GetEndPoint(1)).XYZPoint;
            pt2 = l2.Project(pt1).XYZPoint;

            l += pt1.DistanceTo(pt2);

            var rez = l / 2;

            return rez;
        }

        /// <summary>
        /// Each curve's last tessellated point is dropped so that a joint shared with the next
        /// curve appears once, and the final curve's end point is added at the end. This assumes
        /// each curve starts where the previous one ends, and empty input fails at Last().
        /// </summary>
        public static List<XYZ> ToPoints(this IEnumerable<Curve> curves)
        {
            var rl = new List<XYZ>();
            foreach (var cr in curves)
            {
                var trs = cr.Tessellate();
                rl.AddRange(trs.Take(trs.Count - 1));
            }

            rl.Add(curves.Last().GetEndPoint(1));
            return rl;
        }


        public static Plane CreatePlaneFromLine(this Curve ln3)
        {
            // Direction() returns an arc's normal, so for an arc this gives the arc's own plane
            // through its midpoint; for a line it gives the plane perpendicular to it.
            var pln = Plane.CreateByNormalAndOrigin(ln3.Direction(), ln3.Midpoint());
            return pln;
        }

        public static XYZ TakeMax(this Curve c, bool takeTop = true)
        {

            // OrderBy is stable, so among equal Z values the top case returns the last-listed
            // point and the bottom case the first.
            return takeTop ? c.Tessellate().OrderBy(a => a.Z).Last() : c.Tessellate().OrderBy(a => a.Z).First();
        }

        public static CurveLoop _ToCurveLoop(this IEnumerable<Curve> crvs)
        {
            var crvE = new CurveLoop();
            // CurveLoop.Append accepts only curves that continue from the previous one, so the
            // input must already be ordered end to start.
            foreach (var cr in crvs)
            {
                crvE.Append(cr);
            }

            return crvE;
        }

        public static List<Line> Split(this Line line, double count)
        {
            var rl = new List<Line>();
            var length = line.ApproximateLength;
            // paramOne comes out as 1 / count. With count = 4, the segment ends fall at 0.25, 0.5,
            // 0.75 and 1.0, which gives four equal pieces.
            var lAtt = length / count;
            var paramOne = lAtt / line.ApproximateLength;
            rl.Add(Line.CreateBound(line.GetEndPoint(0), line.Evaluate(paramOne, true)));
            // A fractional count still ends at the line's end. With count = 2.5, paramOne is 0.4
            // and the ends fall at 0.4, 0.8 and then 1.2, clamped to 1, so there are three pieces
            // and the last is shorter.
            for (int i = 1; i < count; i++)
            {
                var param = paramOne * (i + 1);
                if (param > 1)
                {
                    param = 1;
                }

                // Each piece starts at the previous piece's end, so consecutive pieces share end
                // points exactly.
                var rlAct = rl.Last();
                rl.Add(Line.CreateBound(rlAct.GetEndPoint(1), line.Evaluate(param, true)));
            }

            return rl;
        }

        /// <summary>
        /// Returns the start point and then points at the parameters paramOne, 2*paramOne and so
        /// on; the last is clamped to 1, so the curve's end is always included.
        /// </summary>
        public static List<XYZ> SplitByPoints(this Curve line, double length)
        {
            var rl = new List<XYZ>();
            var count = line.ApproximateLength / length;
            var paramOne = length / line.ApproximateLength;
            var pt1 = line.GetEndPoint(0);
            rl.Add(pt1);
            // Trace with length 10 and step 4: count is 2.5 and paramOne is 0.4, so i runs 0, 1, 2
            // and gives the points 0.4, 0.8 and 1.0 after the start, four points in all.
            for (int i = 0; i < count; i++)
            {
                var param = paramOne * (i + 1);
                if (param > 1)
                {
                    param = 1;
                }

                rl.Add(line.Evaluate(param, true));
            }

            return rl;
        }
        public static List<Curve> SplitInoint(this Curve cr, XYZ pt)
        {
            List<Curve> rl = new List<Curve>();
            // For a line, pt is taken as lying on it, and the two halves meet exactly at pt.
            if (cr is Line)
            {

                rl.Add(Line.CreateBound(cr.GetEndPoint(0), pt));
                rl.Add(Line.CreateBound(pt, cr.GetEndPoint(1)));
                return rl;
            }
            else 
            {
                var dir = GetNormal(cr);
                var ptclosest = cr.Tessellate().OrderBy(a => a.DistanceTo(pt)).FirstOrDefault();

                var dir2 = ptclosest.DirectionTo(pt).CrossProduct(dir);
                
                var pttt = pt.CreateLineFromPoint(dir2, 0.05);

                return rl;
            }
        }

        public static List<Curve> Split(this Curve line, double lenthOne, int roundingMm = 10)
        {
            // The pieces are straight chords between evaluated points, even when the curve is an
            // arc.
            var resultm = new List<Curve>();
           
            var paramOne = lenthOne / line.ApproximateLength;
            var length = line.ApproximateLength;
            // Trace with length 10 and piece length 3: paramOne is 0.3 and count is 3.33, so the
            // ends fall at 0.3, 0.6, 0.9 and a clamped 1.0, giving three pieces of 3 and one of 1.
            var count = length / lenthOne;
            resultm.Add(Line.CreateBound(line.GetEndPoint(0), line.Evaluate(paramOne, true)));
            for (int i = 1; i < count; i++)
            {
                var param = paramOne * (i + 1);
                if (param > 1)
                {
                    param = 1;
                }

                var rlAct = resultm.Last();
                resultm.Add(Line.CreateBound(rlAct.GetEndPoint(1), line.Evaluate(param, true)));
            }

            return resultm;
        }

        public static Plane CreatePlane(this Curve c, XYZ thirdDir)
        {
            // The plane's first basis vector is Direction(), which is the normal for an arc, and
            // the second is thirdDir as given.
            var pln = Plane.CreateByOriginAndBasis(c.GetEndPoint(0), c.Direction(), thirdDir);
            return pln;
        }


        /// <summary>
        /// For a line, it is first extended by 999999 in both directions so that the projections of
        /// the other curve's ends hit the body of the line rather than being clamped at its ends. The smaller of
        /// the two distances is returned, rounded to 10 decimals.
        /// </summary>
        public static double ProjectDistanceBetweenLine(this Curve l1, Curve l2)
        {
            var dl = l1 as Line ?? l2 as Line;
            if (dl == null)
            {
                // both not a line 
                return l1.DistanceBetweenLine(l2);
            }

            // When both curves are lines, dl is l1 and the ends of l2 are projected onto the
            // extended l1.
            var other = ReferenceEquals(dl, l1) ? l2 : l1;
            var dl1 = dl.ExtendLine(999999);
            // IntersectionResult.Distance is the gap between the projected end and its foot on the
            // extended line.
            var pt1 = dl1.Project(other.GetEndPoint(0));
            var pt2 = dl1.Project(other.GetEndPoint(1));

            var rez = Math.Min(pt1.Distance, pt2.Distance);

            return Math.Round(rez, 10);
        }

        public static XYZ GetPlaneNormal(this Element l)
        {
            // GetPlane returns null for elements other than model, detail or symbolic curves and
            // sketch planes, and reading Normal then throws.
            var nr = l.GetPlane().Normal;
            return nr;
        }


        public static CurveArrArray CreateTransformed(this CurveArrArray arar, Transform tr)
        {
            CurveArrArray rl = new CurveArrArray();
            // New arrays are built, so the input arrays keep their own curves untouched.
            foreach (CurveArray crv in arar)
            {
                rl.Append(crv.CreateTransformed(tr));
            }

            return rl;
        }

        public static CurveArray CreateTransformed(this CurveArray arar, Transform tr)
        {
            CurveArray rl = new CurveArray();
            foreach (Curve crv in arar)
            {
                rl.Append(crv.CreateTransformed(tr));
            }

            return rl;
        }

        /// <summary>
        /// Returns the plane of the element's sketch plane, or the sketch plane's own plane, and
        /// null for any other element.
        /// </summary>
        public static Plane GetPlane(this Element l)
        {
            if (l is ModelCurve mod)
            {
                return mod.SketchPlane.GetPlane();
            }

            if (l is DetailCurve rVdetaile)
            {
                return rVdetaile.SketchPlane.GetPlane();
            }

            if (l is SymbolicCurve sl)
            {
                return sl.SketchPlane.GetPlane();
            }

            if (l is SketchPlane sp)
            {
                return sp.GetPlane();
            }

            return null;
        }

        /// <summary>
        /// Unlike the methods around it, this is not an extension method. It returns null for
        /// elements that are not model, detail or symbolic curves.
        /// </summary>
        public static Curve GetCurve(Element l)
        {
            if (l is ModelCurve mod)
            {
                return mod.GeometryCurve;
            }

            if (l is DetailCurve dt)
            {
                return dt.GeometryCurve;
            }

            if (l is SymbolicCurve sl)
            {
                return sl.GeometryCurve;
            }

            return null;
        }

        /// <summary>
        /// Goes through Direction(), so a curve element holding an arc yields the arc normal rather
        /// than a tangent.
        /// </summary>
        public static XYZ GetDirection(this DetailCurve c)
        {
            var cr = c.GeometryCurve;
            var dr = cr.Direction();
            return dr;
        }


        public static XYZ GetDirection(this ModelCurve c)
        {
            var cr = c.GeometryCurve;
            var dr = cr.Direction();
            return dr;
        }

        public static XYZ GetDirection(this SymbolicCurve c)
        {
            var cr = c.GeometryCurve;
            var dr = cr.Direction();
            return dr;
        }
        public static bool IsEquals(this Curve c1, Curve c2)
        {
            // Both ends of c2 must lie within 0.001 of an end of c1, in either order, so a
            // reversed copy still counts.
            if (c1.HavePoint(c2.GetEndPoint(0)) && c1.HavePoint(c2.GetEndPoint(1)))
            {
                // The midpoint check separates curves that share end points but differ between
                // them, such as an arc and its chord.
                if (c1.Midpoint().IsAlmostEqualTo(c2.Midpoint()))
                {
                    return true;
                }
            }

            return false;
        }
        public static Curve CreateTransformed(this Edge x, params Transform[] trs)
        {
            var rl = x.AsCurve();
            // Transforms are applied in the order given, and null entries are skipped. With none,
            // the curve from AsCurve is returned untransformed.
            foreach (Transform transform in trs)
            {
                if (transform != null)
                {
                    rl = rl.CreateTransformed(transform);
                }
            }

            return rl;
        }

        public static Curve CreateTransformed(this Curve x, params Transform[] trs)
        {
            var rl = x;
            // With no transforms, or only null ones, the same curve instance x is returned.
            foreach (Transform transform in trs)
            {
                if (transform != null)
                {
                    rl = rl.CreateTransformed(transform);
                }
            }

            return rl;
        }

        public static Arc MakeBoundArc(this Arc ar)
        {
            Arc a = ar;
            return a;
        }

        /// <summary>
        /// only line or arc
        /// </summary>
        public static XYZ Direction(this Curve cur)
        {
            // For an arc this is the normal of its plane, not a tangent. Any other curve type gets
            // the unit direction of its start-to-end chord, which needs distinct end points.
            if (cur is Line l1)
            {
                return l1.Direction;
            }

            if (cur is Arc arc)
            {
                return arc.Normal;
            }

            return Line.CreateBound(cur.GetEndPoint(0), cur.GetEndPoint(1)).Direction;
        }

        public static double DistanceToProjection(this XYZ pt, XYZ pt1, XYZ pt2)
        {
            // Trace with pt = (3,1,0) and the points (0,0,0) and (2,0,0): the foot is (3,0,0), so
            // the distance is 1. The line is infinite, so the foot may lie beyond pt2.
            var pr = pt.GetProjection(pt1, pt2);
            var l = pt.DistanceTo(pr);
            return l;
        }

        public static Line ExtendLine(this Line ln, double d, bool twoDir = true)
        {
            // With twoDir, both ends move outward by d, so a line of length 5 with d = 1 becomes
            // 7. Otherwise only the end moves, and it becomes 6.
            if (twoDir)
            {
                var ptS1 = ln.GetEndPoint(0)._MoveXyzByVector(ln.Direction.Negate(), d);
                var ptS2 = ln.GetEndPoint(1)._MoveXyzByVector(ln.Direction, d);
                return Line.CreateBound(ptS1, ptS2);
            }
            else
            {
                var ptS1 = ln.GetEndPoint(0);
                var ptS2 = ln.GetEndPoint(1)._MoveXyzByVector(ln.Direction, d);
                return Line.CreateBound(ptS1, ptS2);
            }
        }

        public static Curve ExtendLine(this Curve ln, double d, bool twoDir = true)
        {
            // Arcs are handled by CreateArcCurve, which ignores twoDir. Any other non-line curve
            // is replaced by its chord before extending, so its shape is lost.
            if (ln is Arc arc)
            {
                return CreateArcCurve(arc, d);
            }

            return ExtendLine(ln._ToLine(), d, twoDir);
        }


        public static Curve ExtendLineBySide(this Curve cur, double d, bool fromStart = true)
        {
            // Only lines are extended; every other curve is returned as the same instance,
            // unchanged.
            if (cur is Line ln)
            {
                if (fromStart)
                {
                    var ptS1 = ln.GetEndPoint(0)._MoveXyzByVector(ln.Direction.Negate(), d);
                    var ptS2 = ln.GetEndPoint(1);
                    return Line.CreateBound(ptS1, ptS2);
                }
                else
                {
                    var ptS1 = ln.GetEndPoint(0);
                    var ptS2 = ln.GetEndPoint(1)._MoveXyzByVector(ln.Direction, d);
                    return Line.CreateBound(ptS1, ptS2);
                }
            }

            return cur;
        }

        public static Line ExtendLineBySide(this Line ln, double d, bool fromStart = true)
        {
            if (fromStart)
            {
                var ptS1 = ln.GetEndPoint(0)._MoveXyzByVector(ln.Direction.Negate(), d);
                var ptS2 = ln.GetEndPoint(1);
                return Line.CreateBound(ptS1, ptS2);
            }
            else
            {
                var ptS1 = ln.GetEndPoint(0);
                var ptS2 = ln.GetEndPoint(1)._MoveXyzByVector(ln.Direction, d);
                return Line.CreateBound(ptS1, ptS2);
            }
        }
        public static double GetArcAngel(this Arc arc)
        {
            // XYZ.AngleTo gives a value from 0 to π, so the result is the smaller angle between
            // the two radii. An arc sweeping 270° therefore reports π/2.
            var cnt = arc.Center;
            var l = Line.CreateBound(cnt, arc.GetEndPoint(0));
            var l1 = Line.CreateBound(cnt, arc.GetEndPoint(1));
            var angRad = l.Direction().AngleTo(l1.Direction());
            return angRad;
        }

        public static double GetExtendLength(this Curve c, XYZ pt)
        {
            return 0;
        }
        public static XYZ GetFirstPoint(this IntersectionResultArray res)
        {
            // Returns the point of the first result, or null when the array is empty.
            foreach (IntersectionResult item in res)
            {
                return item.XYZPoint;
            }

            return null;
        }

        public static XYZ _GetMid(this Curve line)
        {
            // Evaluates at the normalized parameter 0.5, which for an arc is the point halfway
            // along its parameter range.
            var mid = line.Evaluate(0.5, true);
            return mid;
        }

        public static XYZ GetNearestEndPointTo(this Curve c, XYZ p)
        {
            // A null reference point falls back to the start point.
            if (p == null)
            {
                return c.GetEndPoint(0);
            }

            if (c is Arc arc)
            {
                // For an arc, the result is the closest point on the arc, which can be an interior
                // point rather than an end.
                return arc.Project(p).XYZPoint;
            }

            var p0 = c.GetEndPoint(0);
            var p1 = c.GetEndPoint(1);
            // On equal distances the start point p0 wins.
            if (p0.DistanceTo(p) > p1.DistanceTo(p))
            {
                return p1;
            }
            else
            {
                return p0;
            }
        }

        public static int GetNearestIndex(this Curve c, XYZ point)
        {
            var d1 = point.DistanceTo(c.GetEndPoint(0));
            var d2 = point.DistanceTo(c.GetEndPoint(1));
            // On equal distances this returns 1, whereas GetNearestEndPointTo prefers the start on
            // a tie.
            if (d1 < d2)
            {
                return 0;
            }

            return 1;
        }

        public static XYZ GetProjection(this XYZ p, XYZ pt1, XYZ pt2)
        {
            XYZ proj = new XYZ();
            XYZ ptVec = new XYZ(p.X - pt1.X, p.Y - pt1.Y, p.Z - pt1.Z);
            proj = new XYZ(pt2.X - pt1.X, pt2.Y - pt1.Y, pt2.Z - pt1.Z);
            double U = 0;
            // n is the squared length of pt2 - pt1 and m is the dot product of (p - pt1) with it,
            // so U = m / n is the fraction along pt1 to pt2. When pt1 equals pt2, n is 0.
            double n = proj.X * proj.X + proj.Y * proj.Y + proj.Z * proj.Z;
            double m = ptVec.X * proj.X + ptVec.Y * proj.Y + ptVec.Z * proj.Z;
            // Trace with p = (3,1,0), pt1 = (0,0,0) and pt2 = (2,0,0): m = 6 and n = 4, so U = 1.5
            // and the result is (3,0,0). U is not clamped to 0..1.
            U = m / n;
            XYZ res = new XYZ(pt1.X + proj.X * U, pt1.Y + proj.Y * U, pt1.Z + proj.Z * U);
            return res;
        }

        public static bool HavePoint(this Curve c, XYZ p)
        {
            // The test is strict: a point exactly 0.001 from both ends does not match.
            if (c.GetEndPoint(0).DistanceTo(p) < 0.001 || c.GetEndPoint(1).DistanceTo(p) < 0.001)
            {
                return true;
            }

            return false;
        }

        public static bool HavePoint(this Curve c, XYZ p, out int index)
        {
            // The start is tested first, so when both ends are within 0.001 the index is 0. The
            // index is also 0 when nothing matches, so read the return value first.
            index = 0;
            var d1 = c.GetEndPoint(0).DistanceTo(p);
            if (d1 < 0.001)
            {
                return true;
            }

            d1 = c.GetEndPoint(1).DistanceTo(p);
            if (d1 < 0.001)
            {
                index = 1;
                return true;
            }

            return false;
        }

        public static bool IsParallel(this Curve p1, Curve p2, double toler = 0.01)
        {
            // Compares Direction() values, so two arcs count as parallel when their plane normals
            // are parallel.
            var rez = p1.Direction().IsParallel(p2.Direction(), toler);
            return rez;
        }

        public static XYZ Midpoint(this Curve c)
        {
            // An unbound arc or ellipse is bound in place to 0..2π, which changes the curve passed
            // in before its midpoint is evaluated.
            if (!c.IsBound)
            {
                if (c is Arc)
                {
                    c.MakeBound(0, Math.PI * 2);
                }
                else if (c is Ellipse)
                {
                    c.MakeBound(0, Math.PI * 2);
                }
            }

            var c1 = c.Evaluate(0.5, true);
            return c1;
        }
        public static bool HaveOneConnection(this Curve c, IEnumerable<Curve> data, int freePointParameter, int notFreePointParameter)
        {
            var mp = c.Midpoint();
            var fp = c.GetEndPoint(freePointParameter);
            var hp = c.GetEndPoint(notFreePointParameter);
            // Every curve whose midpoint matches c's midpoint is dropped, which removes c itself
            // and any duplicate of it.
            var cur = data.Where(a => a.Midpoint().IsAlmostEqualTo(mp) == false).ToList(); // exept self
            // True when no other curve touches the notFree end and at least one touches the free
            // end. This is a curve attached at exactly one chosen side.
            if (cur.Any(a => a.HavePoint(hp)) == false && cur.Any(a => a.HavePoint(fp)))
            {
                return true;
            }

            return false;
        }

        public static bool IsConnected(this Curve c1, Curve c2)
        {
            var ep11 = c1.GetEndPoint(0);
            var ep12 = c1.GetEndPoint(1);
            var ep21 = c2.GetEndPoint(0);
            var ep22 = c2.GetEndPoint(1);
            // Any end of c1 within 0.001 of any end of c2 counts, whatever the curves' directions.
            if (ep11.IsAlmostEqualTo(ep21, 0.001) || ep11.IsAlmostEqualTo(ep22, 0.001))
            {
                return true;
            }

            if (ep12.IsAlmostEqualTo(ep21, 0.001) || ep12.IsAlmostEqualTo(ep22, 0.001))
            {
                return true;
            }

            return false;
        }

        public static bool HaveSameEndpoint(this Curve c, XYZ pt)
        {
            // Uses IsAlmostEqualTo's default tolerance rather than the 0.001 used by HavePoint and
            // IsConnected.
            if (pt.IsAlmostEqualTo(c.GetEndPoint(0)))
            {
                return true;
            }

            if (pt.IsAlmostEqualTo(c.GetEndPoint(1)))
            {
                return true;
            }

            return false;
        }

        public static XYZ Midpoint(this CurveByPoints c)
        {
            var c1 = c.GeometryCurve;
            var mid = c1.Midpoint();
            return mid;
        }

        public static List<Curve> NormilizeCouture(this IEnumerable<Curve> cont)
        { 
            // The copy made by ToList is what SortCounture empties, so the caller's collection is
            // left intact.
            var rl=cont.ToList().NormilizeCouture();
            return rl;
        }

        public static IEnumerable<Curve> AlignCouture(this IEnumerable<Curve> crvs)
        {
            crvs = crvs.ToList();
            // CurveLoop.Create needs the curves already ordered end to start.
            var contour = CurveLoop.Create(crvs.ToList());
            var sum = contour.Select(a => a.Length).Sum();
            var planeNorm = contour.GetPlane().Normal;

            // The offset distance is one third of the shortest curve's length, which keeps the
            // offset loop from collapsing.
            var dx = crvs.OrderBy(a => a.Length).FirstOrDefault().Length / 3;
            var contour2 = CurveLoop.CreateViaOffset(contour, dx, planeNorm);

            var sum1 = contour2.Select(a => a.ApproximateLength).Sum();

            // A loop offset outward grows, and one offset inward shrinks. For a square of side 3
            // with dx = 1, an inward offset gives a side of 1 and a sum of 4, below 12, so every
            // curve is reversed.
            var rez = sum1 < sum;
            if (rez)
            {
                // Select is deferred, so each enumeration of the result creates new reversed
                // curves.
                crvs = crvs.Select(a => a.CreateReversed());
            }

            return crvs;
        }

        public static List<Curve> NormilizeCouture(this List<Curve> cont)
        {
            // A single curve is returned as it came, without sorting or snapping.
            if (cont.Count == 1)
            {
                return cont;
            }

            List<Curve> resultCurve = [];

            // SortCounture removes every curve from the list it receives.
            cont = SortCounture(cont);

            for (int j = 0; j < cont.Count; j++)
            {
                var first = cont[j];
                var second = j == cont.Count - 1 ? cont[0] : cont[j + 1];

                if (first.ApproximateLength > 0.001)
                {
                    resultCurve.Add(first);
                }
                else
                {
                    // A curve shorter than 0.001 is replaced by a line from its start to the next
                    // curve's end, and the next curve is still added on its own turn.
                    resultCurve.Add(Line.CreateBound(first.GetEndPoint(0), second.GetEndPoint(1)));
                }
            }

            var resl = new List<Curve>();
            for (int i = 0; i < resultCurve.Count; i++)
            {
                var cr = resultCurve[i];
                var cr2 = i == resultCurve.Count - 1 ? resultCurve[0] : resultCurve[i + 1];

                Curve ln = null;
                var l = cr.GetEndPoint(1).DistanceTo(cr2.GetEndPoint(0));

                // For any non-arc curve whose end lies within 0.01 of the next curve's start, a
                // straight line to that start replaces it. A line ending at (1,0,0) before a start
                // at (1.004,0,0) becomes a line ending at (1.004,0,0), and splines become chords.
                // Arcs keep their small gaps.
                if (!(cr is Arc))
                {
                    var rez = l < 0.01;
                    if (rez)
                    {
                        ln = Line.CreateBound(cr.GetEndPoint(0), cr2.GetEndPoint(0));
                    }
                    else
                    {
                        ln = cr;
                    }
                }
                else
                {
                    ln = cr;
                }

                resl.Add(ln);
            }

            return resl;
        }

        public static Line ProjectOnPlane(this Curve cur, XYZ origin, XYZ planeNormal)
        {
            var pln = origin.CreatePlane(planeNormal);
            // The curve is reduced to the chord between its end points before projection, so an
            // arc yields the projection of its chord.
            var ln1 = pln.Project(cur.ToLine3D());
            var ln2 = ln1.ToLine();
            return ln2;
        }
        public static Outline _GetOutline(this Line ln, double extends)
        {
            var l1 = ln.GetEndPoint(0);
            var l2 = ln.GetEndPoint(1);
            // Each end is listed together with copies shifted by +extends and by -extends on all
            // three axes, so the points reach extends beyond both ends in every direction.
            List<XYZ> ou = new List<XYZ>()
            {
                l1,
                l1.AddAx(extends,extends,extends),
                l1.AddAx(-extends,-extends,-extends),
                l2,
                l2.AddAx(extends,extends,extends),
                l2.AddAx(-extends,-extends,-extends),
            };

            var outline = ou.GetOutlineByPoints();
            return outline;
        }
        /// <summary>
        /// Chains curves by exact end point matching within 0.001, starting from the last curve in
        /// the list. Joined curves are removed from the list passed in, and at most 1000 curves are joined.
        /// </summary>
        public static List<Curve> SimpleNormilizeCouture(this List<Curve> cont)
        {
            List<Curve> result = [];

            // Pop throws on an empty list, so the input needs at least one curve.
            result.Add(cont.Pop());
            int max = 1;
            while (cont.Count > 0 && max < 1000)
            {
                var pt = result.Last().GetEndPoint(1);
                var flag = 0;
                // PopIf stops at the first match, so the last value written to flag belongs to the
                // curve it returns. A flag of 1 means that curve's end touches pt, so it is
                // reversed to continue from pt.
                var cn = cont.PopIf(a => a.HavePoint(pt, out flag));
                if (cn == null)
                {
                    break;
                }

                if (flag == 1)
                {
                    cn = cn.CreateReversed();
                }

                // When no curve touches the current end, PopIf returns null and the chain stops.
                result.Add(cn);
                max++;
            }

            return result;
        }

        /// <summary>
        /// Orders an outline so each curve starts where the previous one ends, flipping curves as
        /// needed. The start is the curve through the lowest point of all tessellated points, ties
        /// broken by smallest X, preferring one that starts there. The list passed in is emptied.
        /// </summary>
        public static List<Curve> SortCounture(List<Curve> cont)
        {
            // Trace with tessellated points (0,0,0), (5,0,0) and (0,0,-1): Z orders first, so
            // (0,0,-1) is chosen, and X only breaks ties at equal Z.
            var f2 = cont
                .SelectMany(a => a.Tessellate())
                .OrderBy(a => a.Z)
                .ThenBy(a => a.X)
                .FirstOrDefault();

            // A curve whose start point lies at the lowest point is preferred; otherwise the curve
            // passing through that point is taken and reversed below.
            var first = cont.FirstOrDefault(a => a.GetEndPoint(0).DistanceTo(f2) < 0.01)
                ?? cont.OrderBy(a => a.Tessellate().Min(p => p.DistanceTo(f2))).First();
            // The chosen curve is removed before it is reversed, so the removal finds the original
            // instance.
            cont.Remove(first);
            if (first.GetEndPoint(0).DistanceTo(f2) > 0.01)
            {
                first = first.CreateReversed();
            }

            List<Curve> result = [first];

            while (cont.Count > 0)
            {
                var pt = result.Last().GetEndPoint(1);
                // The next curve is the one with an end point nearest the current end; it is
                // then reversed if its end point is the nearer one, so gaps are bridged by nearest
                // neighbour rather than checked against a tolerance.
                var third = cont.OrderBy(a => Math.Min(a.GetEndPoint(0).DistanceTo(pt), a.GetEndPoint(1).DistanceTo(pt))).FirstOrDefault();
                var index = cont.IndexOf(third);
                // Removing by index takes out exactly the chosen instance, even if an equal curve
                // appears elsewhere in the list.
                GeneralExtensions.PopAt(cont, index);
                // If the candidate's end is nearer pt than its start, it is reversed so that it
                // starts near pt.
                if (pt.DistanceTo(third.GetEndPoint(1)) < pt.DistanceTo(third.GetEndPoint(0)))
                {
                    result.Add(third.CreateReversed());
                }
                else
                {
                    result.Add(third);
                }
            }

            return result;
        }

        public static T PopIf<T>(this List<T> collect, Func<T, bool> conditoin)
        {
            T el;
            el = default;
            var count = collect.Count;
            // The list is scanned from the last element to the first, so among several matches the
            // one nearest the end is removed and returned. The result is default, null for curves,
            // when nothing matches.
            for (int i = count; i > 0; i--)
            {
                var c = conditoin(collect[i - 1]);
                if (c)
                {
                    el = collect[i - 1];
                    GeneralExtensions.PopAt(collect, i - 1);
                    return el;
                }
            }

            return el;
        }

        public static T Pop<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                throw new InvalidOperationException("Empty list.");
            }

            // Removes from the end, which avoids shifting the remaining elements.
            var last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return last;
        }

        public static CurveArray ToCurveArray(this IEnumerable<Curve> creprs)
        {
            // Curves are appended in enumeration order, without any check that they connect.
            var ca = new CurveArray();
            foreach (var item in creprs)
            {
                ca.Append(item);
            }

            return ca;
        }

        public static Line _ToLine(this Curve c)
        {
            // A line is returned as the same instance. Any other curve becomes the chord between
            // its normalized parameters 0 and 1.
            Line ln = c as Line;
            if (ln != null)
            {
                return ln;
            }

            ln = Line.CreateBound(c.Evaluate(0, true), c.Evaluate(1, true));
            return ln;
        }

        public static Geo.Line3D ToLine3D(this Curve l)
        {
            // Only the two end points are carried over, so any curvature is dropped.
            var ln = new Geo.Line3D(l.GetEndPoint(0).ToPoint3D(), l.GetEndPoint(1).ToPoint3D());
            return ln;
        }
        public static Curve _UpTo(this Curve line, double z)
        {
            var p1 = line.GetEndPoint(0).UpTo(z);
            var p2 = line.GetEndPoint(1).UpTo(z);
            Curve ln;
            if (line is Line)
            {
                ln = Line.CreateBound(p1, p2);
            }
            else if (line is Arc)
            {
                // The arc's midpoint is passed through the same UpTo call so that the new arc can
                // be defined by three points.
                var midP = line._GetMid().UpTo(z);

                var d = midP.DistanceToProjection(p1, p2);
                // When the mapped midpoint lies within 0.01 of the line through the mapped ends,
                // the three points are nearly collinear and no arc passes through them. A line
                // between the tessellated points that come first and last by X, then Y, is built
                // instead.
                if (d < 0.01)
                {
                    var poss = (line as Arc).Tessellate().OrderBy(a => a.X).ThenBy(a => a.Y).ToList();
                    ln = Line.CreateBound(poss[0].UpTo(z), poss[poss.Count - 1].UpTo(z));
                }
                else
                {
                    ln = Arc.Create(p1, p2, midP);
                }
            }
            else if (line is HermiteSpline)
            {
                // Only the control points are carried over, together with the periodic flag. Any
                // tangents the spline holds are not passed on.
                ln = HermiteSpline.Create((line as HermiteSpline).ControlPoints.Select(a => a.UpTo(z)).ToList(),
                    (line as HermiteSpline).IsPeriodic);
            }
            else
            {
                // Any other curve type is replaced by a line between its mapped end points.
                ln = Line.CreateBound(p1, p2);
            }

            return ln;
        }

        public static Curve _UpTo(this Curve line, Curve c)
        {
            // The height is taken from the other curve's point at normalized parameter 0.5.
            var z = c.Evaluate(0.5, true).Z;
            var crr = line._UpTo(z);
            return crr;
        }

        public static CurveArray _UpTo(this CurveArray arr, double c)
        {
            var arr2 = new CurveArray();
            foreach (Curve item in arr)
            {
                // Each curve goes through _UpTo on its own, and the results go into a new array,
                // so the input array is unchanged.
                arr2.Append(item._UpTo(c));
            }

            return arr2;
        }

        public static Line MergeParalelLines(List<Curve> lines)
        {
            var res = lines.SelectMany(a => a.Tessellate()).ToList();

            // The longest curve sets the axis along which all points are ordered.
            Curve cr1 = lines.OrderBy(a => a.ApproximateLength).Last();

            // The start is pushed 10000 past the longest curve, so it lies beyond every point and
            // distance from it orders the points along the axis.
            Curve cr2 = cr1.ExtendLine(10000);
            var start = cr2.GetEndPoint(0);

            // Trace with lines on the X axis from 0 to 2 and from 1 to 5: the extended start is
            // near -9999, the points sort as 0, 1, 2, 5, and the merged line runs from 0 to 5.
            res = res.OrderBy(a => a.DistanceTo(start)).ToList();
            return Line.CreateBound(res.First(), res.Last());

        }

    }
}

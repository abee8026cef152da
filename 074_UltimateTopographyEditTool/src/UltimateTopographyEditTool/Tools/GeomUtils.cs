/*
 * Static geometry helpers for Revit curves and points, built around an RTree of curve bounding
 * boxes. OrderCurves2 and IsPointInsideBoundaries use GetCurvesTree and GetBoundRectangle so that
 * neighbour and ray queries only test curves whose widened boxes overlap the query box. The other
 * helpers set or drop elevation, test and fix loop orientation with a signed sum, and compute
 * polygon area.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Tools
{
    public static partial class GeomUtils
    {
        /// <summary>
        /// Splits curves into chains joined end to start and returns one list per chain; fewer than
        /// two curves give an empty list, not a one-curve chain. A chain grows from its tail, then
        /// from its head, flipping a curve with CreateReversed when it touches by the wrong end.
        /// Example: for chain [A: P0→P1] and remaining B: P2→P1, B's start does not match P1 but
        /// its end does, so P1→P2 is appended.
        /// </summary>
        public static IList<IList<Curve>> OrderCurves2(IList<Curve> iniCurves)
        {
            if (iniCurves.Count < 2) { return new List<IList<Curve>>(); }

            // Holds curves not yet placed; each placed curve is removed, so a curve lands in at
            // most one chain and the loop ends once the set is empty.
            HashSet<Curve> curvesSet = new HashSet<Curve>(iniCurves);

            List<Curve> contourList = new List<Curve>();
            List<IList<Curve>> contoursLists = new List<IList<Curve>>();
            contourList = new List<Curve>();


            Rectangle bound;
            RTree<Curve> tree = GetCurvesTree(iniCurves.ToList(), 0.1);
            contourList.Add(curvesSet.First());
            curvesSet.Remove(contourList.First());
            while (curvesSet.Count > 0)
            {
                XYZ end = contourList.Last().GetEndPoint(1);
                // The 0.003 box only prefilters tree hits; the join test itself is
                // IsAlmostEqualTo, and the closest candidate wins when several pass.
                bound = GetBoundRectangle(new List<XYZ>() { end }, 0.003);
                List<Curve> cln = tree.Intersects(bound).Where(curvesSet.Contains).ToList();
                Curve c = cln.Where(i => i.GetEndPoint(0).IsAlmostEqualTo(end)).OrderBy(i => i.GetEndPoint(0).DistanceTo(end)).FirstOrDefault();
                if (c != null)
                {
                    contourList.Add(c);
                    curvesSet.Remove(c);
                    continue;
                }
                c = cln.Where(i => i.GetEndPoint(1).IsAlmostEqualTo(end)).OrderBy(i => i.GetEndPoint(1).DistanceTo(end)).FirstOrDefault();
                if (c != null)
                {
                    contourList.Add(c.CreateReversed());
                    curvesSet.Remove(c);
                    continue;
                }
                end = contourList.First().GetEndPoint(0);
                bound = GetBoundRectangle(new List<XYZ>() { end }, 0.003);
                cln = tree.Intersects(bound).Where(curvesSet.Contains).ToList();
                c = cln.Where(i => i.GetEndPoint(1).IsAlmostEqualTo(end)).OrderBy(i => i.GetEndPoint(1).DistanceTo(end)).FirstOrDefault();
                if (c != null)
                {
                    contourList.Insert(0, c);
                    curvesSet.Remove(c);
                    continue;
                }
                c = cln.Where(i => i.GetEndPoint(0).IsAlmostEqualTo(end)).OrderBy(i => i.GetEndPoint(0).DistanceTo(end)).FirstOrDefault();
                if (c != null)
                {
                    contourList.Insert(0, c.CreateReversed());
                    curvesSet.Remove(c);
                    continue;
                }
                // Neither end can grow: store the finished chain and seed the next one from
                // whichever curve the set yields first.
                contoursLists.Add(contourList);
                contourList = new List<Curve>();
                Curve firstCurveInPlaneSet = curvesSet.First();
                contourList.Add(firstCurveInPlaneSet);
                curvesSet.Remove(firstCurveInPlaneSet);
            }
            // The last chain is stored here because the loop exits as soon as the set empties.
            contoursLists.Add(contourList);
            return contoursLists;
        }
        private static RTree<Curve> GetCurvesTree(IList<Curve> curves, double offset)
        {
            RTree<Curve> res = new RTree<Curve>();
            foreach (Curve item in curves)
            {
                Rectangle b = GetBoundRectangle(item, offset);
                res.Add(b, item);
            }
            return res;
        }
        /// <summary>
        /// Axis-aligned box over the points, widened by offset on every axis and narrowed to float
        /// for the RTree; the list must not be empty, since Min and Max throw on an empty sequence.
        /// </summary>
        private static Rectangle GetBoundRectangle(IList<XYZ> boundary, double offset)
        {
            float minX = (float)(boundary.Min(i => i.X) - offset);
            float maxX = (float)(boundary.Max(i => i.X) + offset);
            float minY = (float)(boundary.Min(i => i.Y) - offset);
            float maxY = (float)(boundary.Max(i => i.Y) + offset);
            float minZ = (float)(boundary.Min(i => i.Z) - offset);
            float maxZ = (float)(boundary.Max(i => i.Z) + offset);
            Rectangle res = new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
            return res;
        }


        private static Rectangle GetBoundRectangle(Curve curve, double offset)
        {
            return GetBoundRectangle(curve.Tessellate(), offset);
        }

        /// <summary>
        /// Majority vote over rays: for each of the first count curves, a ray from the point toward
        /// that curve's chord midpoint is intersected with nearby curves. An odd number of distinct
        /// hits votes inside, an even number outside, and ties count as inside. Example: with 11
        /// rays, 6 odd and 5 even gives true, 5 odd and 6 even gives false. A point lying on a
        /// chord midpoint returns true at once.
        /// </summary>
        public static bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curvesTree, int count = 11)
        {
            var allCurves = curvesTree.Contains(curvesTree.getBounds()).ToList();
            List<XYZ> xyzIntersections;
            double exRad = GetExRadius(curvesTree, point);
            int iterations = Math.Min(count, allCurves.Count);
            int positive = 0;
            int negative = 0;
            for (int i = 0; i < iterations; i++)
            {
                xyzIntersections = new List<XYZ>();
                XYZ checkDir = ((allCurves[i].GetEndPoint(0) + allCurves[i].GetEndPoint(1)) * 0.5 - point).Normalize();
                if (checkDir.IsZeroLength()) { return true; }
                Line checkLine = Line.CreateBound(point, point + checkDir * exRad);
                Rectangle lineBounds = GetBoundRectangle(checkLine, 0.1);
                foreach (Curve curve in curvesTree.Intersects(lineBounds).ToList())
                {
                    if (checkLine.Intersect(curve, out IntersectionResultArray results).Equals(SetComparisonResult.Overlap))
                    {
                        for (int j = 0; j < results.Size; j++)
                        {
                            XYZ xyz = results[j].XYZPoint;
                            // Hits equal within tolerance are counted once, so a ray through a
                            // vertex shared by two curves adds one crossing, not two.
                            if (xyz != null && !xyzIntersections.Any(p => p.IsAlmostEqualTo(xyz)))
                            {
                                xyzIntersections.Add(xyz);
                            }
                        }
                    }
                }
                if (xyzIntersections.Count % 2 == 0)
                    negative++;
                else
                    positive++;
            }
            if (positive < negative) { return false; }
            return true;
        }
        /// <summary>
        /// Ray length that leaves the tree's bounds: the larger of twice the XY diagonal, with each
        /// extent padded by 1, and twice the distance to the farthest bounds corner at zero Z.
        /// Example: X 0–9 and Y 0–3 give 2·√(10²+4²) ≈ 21.5.
        /// </summary>
        private static double GetExRadius<T>(RTree<T> tree, XYZ point)
        {
            var bounds = tree.getBounds();
            double rad1 = 2 * Math.Sqrt((bounds.get(0).Value.max - bounds.get(0).Value.min + 1) * (bounds.get(0).Value.max - bounds.get(0).Value.min + 1) + (bounds.get(1).Value.max - bounds.get(1).Value.min + 1) * (bounds.get(1).Value.max - bounds.get(1).Value.min + 1));
            float xMin = bounds.get(0).Value.min;
            float xMax = bounds.get(0).Value.max;
            float yMin = bounds.get(1).Value.min;
            float yMax = bounds.get(1).Value.max;
            double rad2 = 2 * new List<XYZ>()
            {
                new XYZ(xMin,yMin,0),
                new XYZ(xMax,yMin,0),
                new XYZ(xMax,yMax,0),
                new XYZ(xMin,yMax,0),
            }.Max(i => i.DistanceTo(point));
            return Math.Max(rad2, rad1);
        }



        public static XYZ SetElevation(XYZ point, double elevation = 0)
        {
            return new XYZ(point.X, point.Y, elevation);
        }
        /// <summary>
        /// Loops of fewer than three curves come back unchanged; a counterclockwise loop has each
        /// curve reversed and the order reversed, so it still runs end to start.
        /// </summary>
        public static IList<Curve> OrderClockwise(IList<Curve> curveList)
        {
            if (curveList.Count < 3) { return curveList; }
            if (!IsCounterclockwise(curveList)) { return curveList; }
            IList<Curve> resCurves = curveList.Select(i => i.CreateReversed()).Reverse().ToList();
            return resCurves;
        }
        /// <summary>
        /// Sums (x2−x1)(y2+y1) over consecutive start points, wrapping the last to the first, and
        /// ignores Z; a negative sum means counterclockwise. Example: (0,0),(1,0),(1,1),(0,1) give
        /// 0+0−2+0 = −2, so true.
        /// </summary>
        public static bool IsCounterclockwise(IList<Curve> curves)
        {
            var points = curves.Select(c => c.GetEndPoint(0)).ToList();
            double res = 0;
            for (int i = 0; i < points.Count; i++)
            {
                int j = i == points.Count - 1 ? 0 : i + 1;
                XYZ p1 = points[i];
                XYZ p2 = points[j];
                res += (p2.X - p1.X) * (p2.Y + p1.Y);
            }
            return res < 0;
        }
        private static Curve CreateBound(XYZ p1, XYZ p2)
        {
            // Points closer than 1/304.8 give null instead of a line.
            if (p1.DistanceTo(p2) < (1 / 304.8))
            {
                return null;
            }
            else
            {
                return Line.CreateBound(p1, p2);
            }
        }

        private static XYZ GeometryXYZPoint(XYZ p)
        {
            return new XYZ(p.X, p.Y, 0);
        }

        /// <summary>
        /// Maps each curve through FlatCurve and drops null results, so the output can be shorter
        /// than the input.
        /// </summary>
        public static IList<Curve> FlatCurves(IList<Curve> curves)
        {
            return curves.Select(FlatCurve).Where(i => i != null).ToList();
        }
        /// <summary>
        /// Shoelace formula: each point is paired with the next, the last wrapping to the first by
        /// the modulo, and the absolute half-sum is returned, so orientation does not matter. Needs
        /// at least one point, since points[0] is read. Example: the unit square gives |2|/2 = 1.
        /// </summary>
        public static double CalculateArea(IList<XYZ> points)
        {
            double area = Math.Abs(points.ToList().Append(points[0])
                             .Take(points.Count)
                             .Select((p, i) => (p.X * points[(i + 1) % points.Count].Y - points[(i + 1) % points.Count].X * p.Y))
                             .Sum() / 2);
            return area;
        }
    }
}

/*
 * Geometry helpers for Revit curves and points. OrderCurves2 and IsPointInsideBoundaries query an
 * RTree of padded curve boxes, so the tree narrows the candidates before exact distance or
 * intersection checks run. OrderCurves2 chains loose curves end to start, and
 * IsPointInsideBoundaries votes over several ray casts. IsCounterclockwise and OrderClockwise
 * handle loop orientation in plan, and CalculateArea and the flattening helpers work in XY only.
 */
using UltimateTopographyEditTool.GlobalNS;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Line = Autodesk.Revit.DB.Line;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Tools
{
    public static partial class GeomUtils
    {
        /// <summary>
        /// Builds chains in which each curve starts where the previous one ends, within the
        /// distance tolerance, and reverses curves where needed. A chain that can't grow is stored
        /// and a new one starts from a remaining curve. With fewer than two curves nothing is
        /// returned, not even a one-curve chain.
        /// </summary>
        public static IList<IList<Curve>> OrderCurves2(IList<Curve> iniCurves)
        {
            if (iniCurves.Count < 2) return new List<IList<Curve>>();

            // The set holds the curves not yet placed, and filtering tree results through it keeps
            // placed curves out.
            var curves = new HashSet<Curve>(iniCurves);

            List<Curve> neibList;
            IList<IList<Curve>> loops = new List<IList<Curve>>();
            var resultCurves = new List<Curve>();

            var tree = GetRTree(iniCurves.ToList(), 0.1);

            resultCurves.Add(curves.First());
            curves.Remove(resultCurves.First());

            while (curves.Count > 0)
            {
                // Extend the tail first. A curve starting at the tail point is appended as it is,
                // and otherwise one ending there is appended reversed. Example: with tail (1,0,0),
                // a candidate running (1,1,0)→(1,0,0) is appended as (1,0,0)→(1,1,0).
                var tpoint = resultCurves.Last().GetEndPoint(1);
                var boundBox = getBounds(new List<XYZ>() { tpoint }, 0.003);
                neibList = tree.Intersects(boundBox).Where(curves.Contains).ToList();

                var neighbour = neibList.Where(p => p.GetEndPoint(0).DistanceTo(tpoint) < 0.0032808398950131233).OrderBy(p => p.GetEndPoint(0).DistanceTo(tpoint)).FirstOrDefault(); //feet

                if (neighbour != null)
                {
                    resultCurves.Add(neighbour);
                    curves.Remove(neighbour);
                    continue;
                }

                neighbour = neibList.Where(p => p.GetEndPoint(1).DistanceTo(tpoint) < 0.0032808398950131233).OrderBy(p => p.GetEndPoint(1).DistanceTo(tpoint)).FirstOrDefault(); //feet

                if (neighbour != null)
                {
                    resultCurves.Add(neighbour.CreateReversed());
                    curves.Remove(neighbour);
                    continue;
                }

                // The head is tried only when the tail can't grow. A curve ending at the head is
                // prepended, and otherwise one starting there is prepended reversed.
                var hpoint = resultCurves.First().GetEndPoint(0);
                boundBox = getBounds(new List<XYZ>() { hpoint }, 0.003);
                neibList = tree.Intersects(boundBox).Where(curves.Contains).ToList();

                neighbour = neibList.Where(p => p.GetEndPoint(1).DistanceTo(hpoint) < 0.0032808398950131233).OrderBy(p => p.GetEndPoint(1).DistanceTo(hpoint)).FirstOrDefault(); //feet

                if (neighbour != null)
                {
                    resultCurves.Insert(0, neighbour);
                    curves.Remove(neighbour);
                    continue;
                }

                neighbour = neibList.Where(p => p.GetEndPoint(0).DistanceTo(hpoint) < 0.0032808398950131233).OrderBy(p => p.GetEndPoint(0).DistanceTo(hpoint)).FirstOrDefault(); //feet

                if (neighbour != null)
                {
                    resultCurves.Insert(0, neighbour.CreateReversed());
                    curves.Remove(neighbour);
                    continue;
                }

                // Neither end connects, so the chain is done, and it may be open. The next
                // remaining curve seeds a new chain.
                loops.Add(resultCurves);

                resultCurves = new List<Curve>();

                var nextCurve = curves.First();
                resultCurves.Add(nextCurve);
                curves.Remove(nextCurve);
            }

            // The loop stores a chain only when a new one starts, so the last chain is added here.
            loops.Add(resultCurves);

            return loops;
        }

        private static RTree<Curve> GetRTree(IList<Curve> curves, double allowedDistance)
        {
            var tree = new RTree<Curve>();

            foreach (var curve in curves)
            {
                var box = getBounds(curve, allowedDistance);
                tree.Add(box, curve);
            }

            return tree;
        }

        /// <summary>
        /// Axis-aligned 3D box around the points, grown by allowedDistance on every side and
        /// narrowed to float for the RTree. An empty list throws from Min.
        /// </summary>
        private static Rectangle getBounds(IList<XYZ> points, double allowedDistance)
        {
            var minx = points.Min(p => p.X) - allowedDistance;
            var maxx = points.Max(p => p.X) + allowedDistance;
            var miny = points.Min(p => p.Y) - allowedDistance;
            var maxy = points.Max(p => p.Y) + allowedDistance;
            var minz = points.Min(p => p.Z) - allowedDistance;
            var maxz = points.Max(p => p.Z) + allowedDistance;

            return new Rectangle((float)minx, (float)miny, (float)maxx, (float)maxy, (float)minz, (float)maxz);
        }

        private static Rectangle getBounds(Curve curve, double allowedDistance)
        {
            return getBounds(curve.Tessellate(), allowedDistance);
        }

        /// <summary>
        /// Ray-casting vote. Each ray runs from the point toward the middle of one stored curve,
        /// for up to count curves, and is long enough to leave the boundary. An odd number of
        /// distinct hits counts as inside. A tie or an empty tree gives true, and 6 odd rays
        /// against 5 even also give true.
        /// </summary>
        public static bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curvesTree, int count = 11)
        {
            var rBounds = curvesTree.getBounds();
            // Querying the tree with its own bounds lists every stored curve.
            var iniCurves = curvesTree.Contains(rBounds).ToList();

            double maxLineLength = CalcMaxLineCoord(curvesTree, point);

            int directionsCount = Math.Min(count, iniCurves.Count);

            int inCount = 0;
            int outCount = 0;
            for (int i = 0; i < directionsCount; i++)
            {
                IList<XYZ> intersectionPoints = new List<XYZ>();

                XYZ direction = (Middle(iniCurves[i]) - point).Normalize();
                // The point coincides with a curve's middle, so it counts as inside.
                if (direction.IsZeroLength())
                    return true;

                Line line = Line.CreateBound(point, point + direction * maxLineLength); //feet

                var rect = getBounds(line, 0.1);
                var intersectedCurves = curvesTree.Intersects(rect).ToList();

                foreach (var crv in intersectedCurves)
                {
                    var inters = CurveIntersectionExtensions.IntersectCurves(line, crv);
                    if (!inters.Any()) continue;

                    foreach (var point2 in inters)
                    {
                        if (point2 == null) continue;

                        // Without this check, a hit at an endpoint shared by two curves would be
                        // counted twice and flip the parity.
                        if (!intersectionPoints.Any(p => p.IsAlmostEqualTo(point2)))
                            intersectionPoints.Add(point2);
                    }
                }

                if (intersectionPoints.Count % 2 != 0)
                    inCount++;
                else
                    outCount++;
            }

            return inCount >= outCount;
        }
        
        /// <summary>
        /// Lines use the exact midpoint. Other curves take the middle tessellation point, for
        /// example index 2 of five points.
        /// </summary>
        private static XYZ Middle(Curve curve)
        {
            if (curve is Line line)
                return 0.5 * (line.GetEndPoint(0) + line.GetEndPoint(1));

            var tessellate = curve.Tessellate();
            var index = tessellate.Count / 2;

            return tessellate[index];
        }

        /// <summary>
        /// Returns the larger of two lengths: twice the XY diagonal (each side widened by 1), or
        /// twice the distance from basePoint to the farthest corner at zero elevation. Example:
        /// with X 0..10, Y 0..0 and basePoint (5,0,0), the diagonal term is 2·√(11²+1²)≈22.1 and
        /// the corner term is 10, so the result is ≈22.1.
        /// </summary>
        private static double CalcMaxLineCoord<T>(RTree<T> children, XYZ basePoint)
        {
            var baseBounds = children.getBounds();
            var width = baseBounds.get(0).Value.max - baseBounds.get(0).Value.min + 1;
            var height = baseBounds.get(1).Value.max - baseBounds.get(1).Value.min + 1;
            var diag = 2 * Math.Sqrt(width * width + height * height);

            var minx = baseBounds.get(0).Value.min;
            var maxx = baseBounds.get(0).Value.max;
            var miny = baseBounds.get(1).Value.min;
            var maxy = baseBounds.get(1).Value.max;

            var maxx_length = new List<XYZ>
            {
                new XYZ(minx, miny, 0),
                new XYZ(maxx, miny, 0),
                new XYZ(maxx, maxy, 0),
                new XYZ(minx, maxy, 0)
            }.Max(p => p.DistanceTo(basePoint));

            return Math.Max(2 * maxx_length, diag);
        }
        
        public static XYZ SetElevation(XYZ point, double elevation = 0)
        {
            return new XYZ(point.X, point.Y, elevation);
        }

        /// <summary>
        /// Reverses the list order and each curve, so the reversed curves' directions follow
        /// the new order.
        /// </summary>
        public static IList<Curve> OrderClockwise(IList<Curve> curveList)
        {
            // Fewer than three curves come back as the same list, unchecked.
            if (curveList.Count < 3)
                return curveList;

            if (!IsCounterclockwise(curveList))
                return curveList;

            var result = curveList.Select(p => p.CreateReversed()).Reverse().ToList();
            return result;
        }

        /// <summary>
        /// Trapezoid sum over the curves' start points in XY, wrapping from the last point back to
        /// the first; Z and arc bulges are ignored. For the square (0,0),(1,0),(1,1),(0,1), only
        /// the edge from (1,1) to (0,1) adds anything: (0−1)(1+1) = −2, so S&lt;0, which means
        /// counterclockwise.
        /// </summary>
        public static bool IsCounterclockwise(IList<Curve> curves)
        {
            var points = curves.Select(p => p.GetEndPoint(0)).ToList();

            double S = 0;
            for (int i = 0; i < points.Count; i++)
            {
                int k = i == points.Count - 1 ? 0 : i + 1;
                var p1 = points[i];
                var p2 = points[k];


                S += ((p2.X - p1.X) * (p2.Y + p1.Y));
            }

            return S < 0;
        }

        /// <summary>
        /// Returns null for points closer than the threshold, so callers must handle null.
        /// </summary>
        private static Curve CreateBounds(XYZ p1, XYZ p2)
        {
            if((p1.DistanceTo(p2) < 1/304.8)) return null; //mm
            return Line.CreateBound(p1, p2);
        }

        private static XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        public static IList<Curve> FlatCurves(IList<Curve> curves)
        {
            // Curves that FlatCurve turns into null are dropped, so the result can be shorter than
            // the input.
            return curves.Select(FlatCurve).Where(p => p != null).ToList();
        }

        /// <summary>
        /// Shoelace formula in XY. The first point is appended to close the polygon, and the
        /// absolute value makes orientation irrelevant, so the corners of a unit square sum to 2
        /// and give area 1. An empty list throws at points[0].
        /// </summary>
        public static double CalculateArea(IList<XYZ> points)
        {
            var arrPoints = points.ToList().Append(points[0]).ToList();
            var sum = arrPoints.Take(points.Count).Select((p, ind) =>
            {
                double x1 = p.X;
                double y1 = p.Y;
                double x2 = arrPoints[ind + 1].X;
                double y2 = arrPoints[ind + 1].Y;

                return x1 * y2 - x2 * y1;
            }).Sum();

            return Math.Abs(sum) / 2.0;
        }

        public static IList<CurveElement> GetSketchCurveElements(Sketch sketch)
        {
            // Resolves each id the sketch reports through its document and keeps only curve
            // elements.
            return sketch.GetAllElements().Select(sketch.Document.GetElement).Where(p=>p is CurveElement).Cast<CurveElement>().Where(p=>p != null).ToList();
        }
    }
}

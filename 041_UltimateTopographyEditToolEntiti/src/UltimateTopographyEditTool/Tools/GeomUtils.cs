/*
 * Static helpers for Revit curve geometry. They chain loose curves into connected sequences, test
 * whether a point lies inside a boundary by casting rays, detect and normalize winding, flatten
 * curves onto Z = 0, compute polygon area and collect a sketch's curve elements. Curve chaining
 * and the inside test both rely on an R-tree whose entries are boxed by their tessellated points
 * padded by a tolerance, so spatial queries return only nearby candidates. IsPointInsideBoundaries
 * takes an already built tree whose entries are the boundary curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using RTree;
using RevAPI = Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Tools
{
    public static class GeomUtils
    {
        /// <summary>
        /// Builds chains whose consecutive ends meet within 0.1. It grows the tail first and then
        /// the head, and starts a new chain from any remaining curve when neither end can grow.
        /// Curves that must flip to fit are stored as reversed copies. Fewer than two curves yields
        /// an empty result, not a one-curve chain.
        /// </summary>
        public static IList<IList<RevAPI.Curve>> OrderCurves2(IList<RevAPI.Curve> iniCurves)
        {
            if (iniCurves.Count < 2)
            {
                return new List<IList<RevAPI.Curve>>();
            }

            // Unplaced curves, removed by reference as they are placed; duplicate references in
            // the input collapse to one.
            var curves = new HashSet<RevAPI.Curve>(iniCurves);
            var orderdCurvesList = new List<IList<RevAPI.Curve>>();
            IList<RevAPI.Curve> currentSketch = new List<RevAPI.Curve>();
            // The tree keeps already placed curves too, so every query filters against the
            // unplaced set.
            RTree<RevAPI.Curve> rTree = CreateRtreeFromCurves(iniCurves.ToList());

            currentSketch.Add(curves.First());
            curves.Remove(currentSketch.First());

            while (curves.Count > 0)
            {
                var currentCurve = currentSketch.Last();

                // The query box is the tail point padded by 0.1 on each axis.
                var intersectedCurves = rTree.Intersects(GetRectangleFromPoints(new List<RevAPI.XYZ>() { currentCurve.GetEndPoint(1) })).Where((s) => curves.Contains(s)).ToList();
                // A candidate that starts at the tail is appended unchanged; the nearest one wins
                // when several lie within 0.1.
                var curve = intersectedCurves.Where((s) => s.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(1)) < 0.1).OrderBy((s) => s.GetEndPoint(0).DistanceTo(currentCurve.GetEndPoint(1))).FirstOrDefault();
                if (curve != null)
                {
                    currentSketch.Add(curve);
                    curves.Remove(curve);
                    continue;
                }

                // A candidate that ends at the tail is reversed so that its start meets the tail.
                curve = intersectedCurves.Where((s) => s.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(1)) < 0.1).OrderBy((s) => s.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(1))).FirstOrDefault();
                if (curve != null)
                {
                    currentSketch.Add(curve.CreateReversed());
                    curves.Remove(curve);
                    continue;
                }

                // The tail cannot grow, so try the head: a curve ending at the head's start is
                // prepended as is, and one starting there is reversed first.
                var currentPoint = currentSketch.First().GetEndPoint(0);

                intersectedCurves = rTree.Intersects(GetRectangleFromPoints(new List<RevAPI.XYZ>() { currentPoint })).Where((s) => curves.Contains(s)).ToList();
                curve = intersectedCurves.Where((s) => s.GetEndPoint(1).DistanceTo(currentPoint) < 0.1).OrderBy((s) => s.GetEndPoint(1).DistanceTo(currentPoint)).FirstOrDefault();
                if (curve != null)
                {
                    currentSketch.Insert(0, curve);
                    curves.Remove(curve);
                    continue;
                }

                curve = intersectedCurves.Where((s) => s.GetEndPoint(0).DistanceTo(currentPoint) < 0.1).OrderBy((s) => s.GetEndPoint(0).DistanceTo(currentPoint)).FirstOrDefault();
                if (curve != null)
                {
                    currentSketch.Insert(0, curve.CreateReversed());
                    curves.Remove(curve);
                    continue;
                }

                // Neither end can grow. For example, with A (0,0)-(1,0), B (1,0)-(1,1) and C
                // (5,5)-(6,5), starting at A gives the chain [A, B], and C then starts its own
                // chain.
                orderdCurvesList.Add(currentSketch);
                var curveToContinue = curves.First();
                currentSketch = new List<RevAPI.Curve>();
                currentSketch.Add(curveToContinue);
                curves.Remove(curveToContinue);
            }
            // The last chain is added after the loop, even when it holds a single curve.
            orderdCurvesList.Add(currentSketch);
            return orderdCurvesList;
        }

        private static RTree<RevAPI.Curve> CreateRtreeFromCurves(IList<RevAPI.Curve> curveList, double tolerance = 0.1)
        {
            RTree<RevAPI.Curve> rtree = new RTree<RevAPI.Curve>();

            foreach (RevAPI.Curve curve in curveList)
            {
                Rectangle envelope = GetRectangleFromCurve(curve, tolerance);
                rtree.Add(envelope, curve);
            }

            return rtree;
        }

        /// <summary>
        /// Coordinates narrow to float, so far-off coordinates lose precision. An empty list makes
        /// Min throw InvalidOperationException.
        /// </summary>
        private static Rectangle GetRectangleFromPoints(IList<RevAPI.XYZ> points, double tolerance = 0.1)
        {
            double minX = points.Min(s => s.X) - tolerance;
            double maxX = points.Max(s => s.X) + tolerance;
            double minY = points.Min(s => s.Y) - tolerance;
            double maxY = points.Max(s => s.Y) + tolerance;
            double minZ = points.Min(s => s.Z) - tolerance;
            double maxZ = points.Max(s => s.Z) + tolerance;

            return new RTree.Rectangle
            (
                (float)minX, (float)minY,
                (float)maxX, (float)maxY,
                (float)minZ, (float)maxZ
            );
        }

        private static Rectangle GetRectangleFromCurve(RevAPI.Curve curve, double tolerance = 0.1)
        {
            IList<RevAPI.XYZ> pointList = curve.Tessellate();
            return GetRectangleFromPoints(pointList, tolerance);
        }

        /// <summary>
        /// Casts up to count rays from the point toward curve chord midpoints and counts distinct
        /// hits per ray. An even count raises trueCount and an odd count raises falseCount. The
        /// result is true when odd rays are at least as many as even ones: for 11 rays with 7 odd
        /// and 4 even, 4 &lt;= 7 gives true. A tie also gives true.
        /// </summary>
        public static bool IsPointInsideBoundaries(RevAPI.XYZ point, RTree<RevAPI.Curve> curvesTree, int count = 11)
        {
            double maxLength = GetLength(curvesTree, point);

            // Querying with the tree's own bounds returns every entry, in the order the tree
            // yields them.
            List<RevAPI.Curve> allCurves = curvesTree.Contains(curvesTree.getBounds()).ToList();
            int n = Math.Min(count, allCurves.Count);
            int trueCount = 0;
            int falseCount = 0;

            for (int i = 0; i < n; i++)
            {
                List<RevAPI.XYZ> allInterPoints = new List<RevAPI.XYZ>();
                RevAPI.XYZ envDirection = ((allCurves[i].GetEndPoint(0) + allCurves[i].GetEndPoint(1)) / 2.0 - point).Normalize();
                // The point sits on a chord midpoint, which is reported as inside at once.
                if (envDirection.IsZeroLength())
                {
                    return true;
                }

                RevAPI.Line line = RevAPI.Line.CreateBound(point, point + envDirection * maxLength);
                // Only curves whose padded boxes touch the ray's box are tested exactly.
                Rectangle searchRectangle = GetRectangleFromCurve(line);

                var intersectedCurves = curvesTree.Intersects(searchRectangle).ToList();

                foreach (RevAPI.Curve curve in intersectedCurves)
                {
                    RevAPI.IntersectionResultArray resultArray;
                    RevAPI.SetComparisonResult result = line.Intersect(curve, out resultArray);
                    // Only the Overlap result contributes intersection points; any other result
                    // adds nothing.
                    if (result == RevAPI.SetComparisonResult.Overlap)
                    {
                        for (int j = 0; j < resultArray.Size; ++j)
                        {
                            RevAPI.XYZ interPoint = resultArray.get_Item(j).XYZPoint;
                            if (interPoint != null)
                            {
                                // Hits within 0.0001 merge, so a ray through a vertex shared by
                                // two adjacent curves counts once.
                                if (!allInterPoints.Any(x => x.DistanceTo(interPoint) < 0.0001))
                                {
                                    allInterPoints.Add(interPoint);
                                }
                            }
                        }
                    }
                }

                if (allInterPoints.Count % 2 == 0)
                {
                    ++trueCount;
                }
                else
                {
                    ++falseCount;
                }
            }

            return trueCount <= falseCount;
        }

        /// <summary>
        /// The ray length is the larger of twice the XY diagonal of the tree bounds and twice the
        /// distance to the farthest bounds corner, so a ray always leaves the bounds. The 1e-6
        /// keeps the length nonzero for degenerate bounds. For bounds 0..3 by 0..4 and a point at
        /// (10,0), the diagonal gives 10 and the corner (0,4) gives about 21.54, so 21.54 is used.
        /// The corners sit at Z 0, so the point's elevation adds to that distance.
        /// </summary>
        private static double GetLength<T>(RTree<T> tree, RevAPI.XYZ envPoint)
        {
            Rectangle rectangle = tree.getBounds();

            (float width, float height) = (0, 0);
            (float minX, float maxX, float minY, float maxY) = (0, 0, 0, 0);

            (minX, maxX) = (rectangle.@get(0).Value.min, rectangle.@get(0).Value.max);
            (minY, maxY) = (rectangle.@get(1).Value.min, rectangle.@get(1).Value.max);

            width = rectangle.@get(0).Value.max - rectangle.@get(0).Value.min + (float)1e-6;
            height = (float)rectangle.@get(1).Value.max - rectangle.@get(1).Value.min + (float)1e-6;

            double maxLength = 2.0 * Math.Sqrt(width * width + height * height);

            double farestXYDistance = new List<RevAPI.XYZ>()
            {
                new RevAPI.XYZ(minX, minY, 0.0),
                new RevAPI.XYZ(maxX, minY, 0.0),
                new RevAPI.XYZ(maxX, maxY, 0.0),
                new RevAPI.XYZ(minX, maxY, 0.0)
            }.Max(s => s.DistanceTo(envPoint));

            return Math.Max(2.0 * farestXYDistance, maxLength);
        }

        public static RevAPI.XYZ SetElevation(RevAPI.XYZ point, double elevation = 0.0)
        {
            return new RevAPI.XYZ(point.X, point.Y, elevation);
        }

        /// <summary>
        /// Fewer than four curves come back unchanged whatever their winding. Reversing both the
        /// list and each curve keeps the end-to-start links intact.
        /// </summary>
        public static IList<RevAPI.Curve> OrderClockwise(IList<RevAPI.Curve> curveList)
        {
            if (curveList.Count < 4)
            {
                return curveList;
            }

            bool isCounterclockwise = IsCounterclockwise(curveList);
            if (!isCounterclockwise)
            {
                return curveList;
            }

            IList<RevAPI.Curve> reversedCurves = curveList.Select(s => s.CreateReversed()).Reverse().ToList();
            return reversedCurves;
        }

        /// <summary>
        /// Sums (x2 - x1)(y2 + y1) over the start points with wraparound, which equals minus twice
        /// the signed area. For the square (0,0), (1,0), (1,1), (0,1) the terms are 0, 0, -2, 0,
        /// giving -2 and so counterclockwise. Z is ignored and arcs count only by their start
        /// points.
        /// </summary>
        public static bool IsCounterclockwise(IList<RevAPI.Curve> curves)
        {
            List<RevAPI.XYZ> points = curves.Select(s => s.GetEndPoint(0)).ToList();

            double sum = 0.0;
            for (int i = 0; i < points.Count; i++)
            {
                int nextIndex = (i == points.Count - 1) ? 0 : i + 1;
                RevAPI.XYZ currentPoint = points[i];
                RevAPI.XYZ nextPoint = points[nextIndex];

                sum += (nextPoint.X - currentPoint.X) * (nextPoint.Y + currentPoint.Y);
            }

            return sum < 0.0;
        }

        /// <summary>
        /// The distinct count from the comparer decides only whether the curve is rejected as
        /// degenerate. The flattened curve is built from every tessellated point: a line for two
        /// points, otherwise a non-periodic Hermite spline.
        /// </summary>
        public static RevAPI.Curve FlatCurve(RevAPI.Curve curve)
        {
            IList<RevAPI.XYZ> points = curve.Tessellate().ToList();
            IRTreeXYZComparer comparer = IoC.IoCContainer.ResolveMain<IRTreeXYZComparer>();
            IList<RevAPI.XYZ> iniPointList = comparer.InitialiseAndDistinct(points, 0.001, true);
            if (iniPointList.Count < 2)
            {
                return null;
            }

            IList<RevAPI.XYZ> pointList = points.Select(FlatPoint).ToList();
            if (pointList.Count == 2)
            {
                // May be null when the two projected ends lie within 0.001, as for a vertical
                // segment.
                return CreateLine(pointList[0], pointList[1]);
            }

            return RevAPI.HermiteSpline.Create(pointList, false);
        }

        private static RevAPI.Curve CreateLine(RevAPI.XYZ start, RevAPI.XYZ end)
        {
            if (start.DistanceTo(end) < 0.001)
            {
                return null;
            }

            return RevAPI.Line.CreateBound(start, end);
        }

        private static RevAPI.XYZ FlatPoint(RevAPI.XYZ point)
        {
            return new RevAPI.XYZ(point.X, point.Y, 0.0);
        }

        public static IList<RevAPI.Curve> FlatCurves(IList<RevAPI.Curve> curves)
        {
            // Null flattening results are dropped, so the output can be shorter than the input.
            return curves.Select(FlatCurve).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Shoelace area: the first point is appended to close the ring, and the absolute value
        /// makes winding irrelevant. The unit square sums to -2, giving an area of 1. Z is ignored.
        /// </summary>
        public static double CalculateArea(IList<RevAPI.XYZ> points)
        {
            List<RevAPI.XYZ> closedPoints = points.Append(points[0]).ToList();
            double sum = closedPoints.Take(points.Count).Select((p, i) => (closedPoints[i + 1].X - p.X) * (closedPoints[i + 1].Y + p.Y)).Sum();
            return Math.Abs(sum / 2);
        }

        public static IList<RevAPI.CurveElement> GetSketchCurveElements(RevAPI.Sketch sketch)
        {
            // Keeps a sketch's curve elements for which looking up SKETCH_PLANE_PARAM returns
            // null.
            return sketch.GetAllElements().Select(sketch.Document.GetElement).Where(x => x is RevAPI.CurveElement).Cast<RevAPI.CurveElement>().Where(x => x.get_Parameter(RevAPI.BuiltInParameter.SKETCH_PLANE_PARAM) == null).ToList();
        }
    }
}

/*
 * Groups Revit curves into sets in one of two ways: chains that continue tangentially and share
 * the same straight-or-curved character, or sets of curves linked through touching endpoints. Each
 * curve's tessellated points become a bounding rectangle stored in an R-tree, and neighbour
 * searches query that tree with a rectangle. Collect rebuilds the shared _rTree field before
 * either grouping runs, and the private lookups read that field. FindConnectedCurve is public,
 * rebuilds the tree itself, and empties the set it is given as it assigns curves.
 */
using Rectangle = RTree.Rectangle;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS
{
    internal class SurfaceFromEdgeCurveSetCollector : ISurfaceFromEdgeCurveSetCollector
    {
        private readonly IRectangleCreator _rectangleCreator;

        /// <summary>
        /// Written by Collect and FindConnectedCurve and read by GetPossibleCurves, so the tree
        /// always reflects the last curve list passed in.
        /// </summary>
        private RTree<Curve> _rTree;
        public SurfaceFromEdgeCurveSetCollector(
            IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<List<Curve>> Collect(IList<Curve> curves, CurveSetType curveSetType)
        {
            // The tree is built before dispatch, even for a set type that is neither handled value
            // and so returns an empty list.
            _rTree = CollectRTree(curves);

            if (curveSetType == CurveSetType.ByTangent)
                return CollectByTangent(curves);
            if (curveSetType == CurveSetType.AllConnected)
                return CollectAllConnected(curves);

            return new List<List<Curve>>();
        }

        private RTree<Curve> CollectRTree(IList<Curve> curves)
        {
            var rTree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var rectangle = GetRectangleFromCurve(curve);
                rTree.Add(rectangle, curve);
            }
            return rTree;
        }

        private Rectangle GetRectangleFromCurve(Curve curve)
        {
            var points = curve.Tessellate();
            return _rectangleCreator.CreateRectangleFromPoints(points);
        }

        private IList<List<Curve>> CollectByTangent(IList<Curve> curves)
        {
            // Copying into a HashSet lets grouping remove curves without changing the caller's
            // list, and it collapses duplicate references.
            return CollectByTangentList(new HashSet<Curve>(curves));
        }

        private IList<List<Curve>> CollectAllConnected(IList<Curve> curves)
        {
            if (!curves.Any())
                return new List<List<Curve>>();

            return FindConnectedCurve(new HashSet<Curve>(curves))
                .ToList();
        }

        /// <summary>
        /// Depth-first flood fill: take any remaining curve, then repeatedly pop a curve, query the
        /// tree with its rectangle, and push neighbours that share an endpoint within 0.0003. Each
        /// pushed curve is removed from curveList, so every curve lands in exactly one set and the
        /// outer loop ends when the set is empty.
        /// </summary>
        public IList<List<Curve>> FindConnectedCurve(HashSet<Curve> curveList)
        {
            var result = new List<List<Curve>>();

            this._rTree = CollectRTree(curveList.ToList());

            while (curveList.Any())
            {
                var tmpSurfaceEdgeCurveSet = new HashSet<Curve>();
                var currentCurve = curveList.First();
                tmpSurfaceEdgeCurveSet.Add(currentCurve);
                curveList.Remove(currentCurve);

                var curveStack = new Stack<Curve>();
                curveStack.Push(currentCurve);

                while (curveStack.Count > 0)
                {
                    var currenCurve = curveStack.Pop();
                    // GetEndPoint needs a bound curve, so unbound curves are skipped; an unbound
                    // starting curve was already added and ends up as a single-curve set.
                    if (!currenCurve.IsBound)
                        continue;

                    tmpSurfaceEdgeCurveSet.Add(currenCurve);

                    var points = currenCurve.Tessellate();
                    var rectangle = _rectangleCreator.CreateRectangleFromPoints(points);
                    var possiblePoints = GetPossibleCurves(rectangle);

                    // Except drops the popped curve itself, and the final filter keeps only curves
                    // not yet claimed, so a curve is never pushed twice.
                    var possibleConnectedCurves = possiblePoints
                        .ToList()
                        .Except(new List<Curve> { currenCurve }).ToList()
                        .Where(possibleConnectedCurve =>
                        {
                            if (!possibleConnectedCurve.IsBound)
                                return false;

                            return possibleConnectedCurve.GetEndPoint(0).DistanceTo(currenCurve.GetEndPoint(0)) < 0.0003 ||
                                   possibleConnectedCurve.GetEndPoint(1).DistanceTo(currenCurve.GetEndPoint(0)) < 0.0003 ||
                                   possibleConnectedCurve.GetEndPoint(0).DistanceTo(currenCurve.GetEndPoint(1)) < 0.0003 ||
                                   possibleConnectedCurve.GetEndPoint(1).DistanceTo(currenCurve.GetEndPoint(1)) < 0.0003;

                        }).Where(curveList.Contains).ToList();

                    foreach (var possibleConnectedCurve in possibleConnectedCurves)
                    {
                        curveStack.Push(possibleConnectedCurve);
                        curveList.Remove(possibleConnectedCurve);
                    }
                }

                result.Add(tmpSurfaceEdgeCurveSet.ToList());
            }

            return result;
        }

        /// <summary>
        /// Grows one chain per pass from the first remaining curve, asking GetCurve for a tangent
        /// continuation at either end until none is found. currentEndCurve and currentStartCurve
        /// track the oriented curves at the chain's two ends.
        /// </summary>
        private IList<List<Curve>> CollectByTangentList(HashSet<Curve> curveList)
        {
            var result = new List<List<Curve>>();

            while (curveList.Any())
            {
                var currentCurve = curveList.First();
                curveList.Remove(currentCurve);
                var curveSet = new List<Curve> { currentCurve };

                Curve currentEndCurve = currentCurve;
                Curve currentStartCurve = currentCurve;

                while (true)
                {
                    var newCurve = GetCurve(curveSet, currentEndCurve, currentStartCurve);
                    var curveToAdd = newCurve.Item1;
                    if (curveToAdd is null)
                        break;

                    curveSet.Add(curveToAdd);
                    curveList.Remove(curveToAdd);

                    // The stored curve keeps its own direction, but the end tracker gets the
                    // reversed copy. For example, a curve matched backwards at the chain end has
                    // its end point at the join, so reversing it makes its far end the chain's new
                    // end point 1.
                    var curveToAdd2 = newCurve.Item3 ? curveToAdd.CreateReversed() : curveToAdd;

                    if (newCurve.Item2 == 0)
                        currentStartCurve = curveToAdd2;

                    if (newCurve.Item2 == 1)
                        currentEndCurve = curveToAdd2;
                }

                result.Add(curveSet);
            }

            return result;
        }

        /// <summary>
        /// Tries the chain end (index 1) before the start (index 0), each first as-is and then
        /// reversed. It returns the first hit with the side and the flag, such as (c, 1, true) for
        /// a reversed match at the end. (null, 0, false) means the chain cannot grow.
        /// </summary>
        private (Curve, int, bool) GetCurve(List<Curve> currenSet, Curve endCurve, Curve startCurve)
        {
            for (var pointIndex = 1; pointIndex >= 0; pointIndex -= 1)
            {
                for (var reverseIndex = 0; reverseIndex < 2; reverseIndex += 1)
                {
                    var result = AddCurve(currenSet,
                        pointIndex == 1 ? endCurve : startCurve, pointIndex, reverseIndex == 1);

                    if (result is not null)
                        return (result, pointIndex, reverseIndex == 1);
                }
            }

            return (null, 0, false);
        }

        /// <summary>
        /// Queries the tree with a rectangle built from the single endpoint and skips curves
        /// already in this chain. At the end side, a candidate must start where the chain ends. At
        /// the start side, a candidate must end where the chain starts, and tangency is then
        /// checked in the flow direction from candidate to chain.
        /// </summary>
        private Curve AddCurve(List<Curve> currenSet, Curve curve, int endPointIndex, bool reverse)
        {
            var point = curve.GetEndPoint(endPointIndex);
            var endRectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> { point });

            var possibleCurves = GetPossibleCurves(endRectangle)
                .Where(x => !currenSet.Contains(x)).ToList();

            bool selectionByTangetSelector(Curve x)
            {
                // With endPointIndex 1, the non-reversed candidate is matched by its point 0 and
                // the reversed one by its point 1, which becomes point 0 after reversal.
                var index = reverse ? endPointIndex : endPointIndex == 0 ? 1 : 0;
                if (x.GetEndPoint(index).DistanceTo(point) < 0.0006)
                    return AreEndsTangentAndTypeSame(curve,
                        reverse ? x.CreateReversed() : x);

                return false;
            }

            bool selectionByTangetSelector2(Curve x)
            {
                var index = reverse ? endPointIndex : endPointIndex == 0 ? 1 : 0;

                if (x.GetEndPoint(index).DistanceTo(point) < 0.0006)
                    return AreEndsTangentAndTypeSame(reverse ? x.CreateReversed() : x, curve);

                return false;
            }

            if (endPointIndex == 1)
                return possibleCurves.FirstOrDefault(selectionByTangetSelector);

            return possibleCurves.FirstOrDefault(selectionByTangetSelector2);
        }

        private IList<Curve> GetPossibleCurves(Rectangle endRectangle)
        {
            // Results of the Intersects and Contains queries are joined, so a curve can appear
            // twice; callers either take the first match or filter through a set.
            return this._rTree.Intersects(endRectangle).Concat(_rTree.Contains(endRectangle)).ToList();
        }

        /// <summary>
        /// A line-like curve only continues into another line-like curve, and a curved one only
        /// into a curved one. Tangents are compared in plan: the end of currentCurve against the
        /// start of nextCurve, with Z dropped, so a change in slope alone does not break the chain.
        /// </summary>
        public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
        {
            var firstIsLikeLine = IsLikeLine(currentCurve);
            var secondIsLikeLine = IsLikeLine(nextCurve);

            if (firstIsLikeLine && !secondIsLikeLine)
                return false;

            if (!firstIsLikeLine && secondIsLikeLine)
                return false;

            var firstTagent = GetFlatTangentAtEnd(currentCurve, 1);
            var secondTagent = GetFlatTangentAtEnd(nextCurve, 0);

            return firstTagent.IsAlmostEqualTo(secondTagent, 0.00001);
        }

        /// <summary>
        /// Counts as line-like when it is a Line or when every tessellated point lies within 0.0002
        /// of the chord between its first and last points. An empty tessellation, or first and last
        /// points closer than 0.0002 (a nearly closed curve), counts as not straight.
        /// </summary>
        private static bool IsLikeLine(Curve curve)
        {
            if (curve is Line)
                return true;

            var points = curve.Tessellate();

            if (!points.Any())
                return false;

            XYZ pointA = points.FirstOrDefault();
            XYZ pointB;

            if (pointA.DistanceTo(pointB = points.LastOrDefault()) < 0.0002)
                return false;

            var line = Line.CreateBound(pointA, pointB);

            var restOfPoints = points
                .Except(new List<XYZ> { pointA, pointB })
                .ToList();

            // With only the two chord points left there is nothing to deviate, so the curve counts
            // as straight.
            if (!restOfPoints.Any())
                return true;

            return restOfPoints.All(x => line.Project(x).XYZPoint.DistanceTo(x) < 0.0002);
        }

        public static XYZ GetFlatTangentAtEnd(Curve curve, int end)
        {
            // BasisX of the derivatives is the first derivative at the chosen end parameter;
            // flattening before normalizing gives a unit direction in the XY plane.
            var tangent = curve.ComputeDerivatives(curve.GetEndParameter(end), false).BasisX;
            return new XYZ(tangent.X, tangent.Y, 0).Normalize();
        }
    }
}

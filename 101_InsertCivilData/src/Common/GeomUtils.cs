/*
 * Splits a set of curves into chains in which each curve's end point meets the next curve's start
 * point. An R-tree of padded bounding boxes narrows each search to nearby curves, and exact
 * endpoint distances then pick the match. A chain grows at its tail first, then at its head, and
 * is closed when neither end finds a partner; a new chain then starts from any curve left. Curves
 * are never reversed, so two curves that meet end-to-end or start-to-start don't join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle; // the spatial index's box, not the host's Rectangle

namespace InsertCivilData.Common
{
    public class GeomUtils
    {
        public GeomUtils()
        {
        }

        public IList<IList<Curve>> OrderCurves(IList<Curve> iniCurves)
        {
            // With zero or one curve, the input list itself is returned as the only chain, without
            // copying.
            if (iniCurves.Count < 2) return new List<IList<Curve>> { iniCurves };

            var unsortedCurveSet = new HashSet<Curve>(iniCurves);

            var sortedCurveArray = new List<Curve>();

            var resultCurveList = new List<IList<Curve>>();

            // Curve boxes are padded by 0.1 so that a 0.003 query box around an endpoint still
            // overlaps them; the real distance is then checked against 0.003.
            var tolerance = 0.1;

            var searchTolerance = 0.003;

            var rTree = CreateRtreeFromCurves(iniCurves.ToList(), tolerance);

            // The seed is whatever the hash set yields first; its position in the chain can shift
            // as curves are later prepended.
            sortedCurveArray.Add(unsortedCurveSet.First());

            unsortedCurveSet.Remove(sortedCurveArray.First());

            while (unsortedCurveSet.Count > 0)
            {
                var lastCurve = sortedCurveArray.Last();
                var lastPoint = lastCurve.GetEndPoint(1);

                var rToSearch = GetRectangleFromPoints(new List<XYZ> { lastPoint }, searchTolerance);

                var result = rTree.Intersects(rToSearch).Where(x => unsortedCurveSet.Contains(x)).ToList();

                // Among free curves whose start lies within 0.003 of the tail point, the nearest
                // wins. With no candidate, DefaultIfEmpty supplies a default tuple whose curve is
                // null, which ends tail growth.
                var nextCurve = result
                                .Select(s => (curve: s, distanceToStart: s.GetEndPoint(0).DistanceTo(lastPoint)))
                                .Where(x => x.distanceToStart < searchTolerance)
                                .DefaultIfEmpty()
                                .Aggregate((x, y) => x.distanceToStart < y.distanceToStart ? x : y).curve;

                if (nextCurve != null)
                {
                    sortedCurveArray.Add(nextCurve);
                    unsortedCurveSet.Remove(nextCurve);
                }
                else
                {
                    var firstPoint = sortedCurveArray.First().GetEndPoint(0);

                    var rToSearchFirst = GetRectangleFromPoints(new List<XYZ> { firstPoint }, searchTolerance);

                    var result2 = rTree.Intersects(rToSearchFirst).Where(x => unsortedCurveSet.Contains(x)).ToList();

                    // Mirror search at the head: a free curve whose end point lies within 0.003 of
                    // the chain's first start point is inserted at index 0.
                    var nextCurveBeginning = result2
                                             .Select(x => (curve: x, distanceToStart: x.GetEndPoint(1).DistanceTo(firstPoint)))
                                             .Where(x => x.distanceToStart < searchTolerance)
                                             .DefaultIfEmpty()
                                             .Aggregate((x, y) => x.distanceToStart < y.distanceToStart ? x : y).curve;

                    if (nextCurveBeginning != null)
                    {
                        sortedCurveArray.Insert(0, nextCurveBeginning);
                        unsortedCurveSet.Remove(nextCurveBeginning);
                    }
                    else
                    {
                        //add to result list
                        resultCurveList.Add(sortedCurveArray);

                        //create new loop
                        sortedCurveArray = new List<Curve>();

                        //push first curve to sorted list
                        var firstCurve = unsortedCurveSet.First();
                        sortedCurveArray.Add(firstCurve);
                        unsortedCurveSet.Remove(firstCurve);
                    }
                }
            }

            // The chain still open when the set empties is added here, so the result always holds
            // at least one chain, possibly of a single curve.
            resultCurveList.Add(sortedCurveArray);

            return resultCurveList;
        }

        #region RTree tools

        private RTree<Curve> CreateRtreeFromCurves(IList<Curve> curveList, double tolerance = 0.1)
        {
            var rTree = new RTree<Curve>();

            foreach (var curve in curveList)
            {
                var rect = GetRectangleFromCurve(curve, tolerance);
                rTree.Add(rect, curve);
            }

            return rTree;
        }

        private Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.1)
        {
            // Each axis is padded by the tolerance and cast to float. For example, point (10, 5,
            // 0) with 0.003 gives X 9.997 to 10.003, Y 4.997 to 5.003 and Z -0.003 to 0.003.
            var xMin = (float)(points.Min(s => s.X) - tolerance);
            var xMax = (float)(points.Max(s => s.X) + tolerance);
            var yMin = (float)(points.Min(s => s.Y) - tolerance);
            var yMax = (float)(points.Max(s => s.Y) + tolerance);
            var zMin = (float)(points.Min(s => s.Z) - tolerance);
            var zMax = (float)(points.Max(s => s.Z) + tolerance);

            return new Rectangle(xMin, yMin, xMax, yMax, zMin, zMax);
        }

        private Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
        {
            var tesselated = curve.Tessellate();

            return GetRectangleFromPoints(tesselated, tolerance);
        }

        #endregion
    }
}

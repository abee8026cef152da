    /*
     * Splits a set of Revit curves into groups. A group is either every curve linked to another
     * through touching endpoints, or a chain of curves that continue each other smoothly in plan.
     * Curves are indexed in an R-tree by the rectangle that the rectangle creator builds from
     * their tessellated points. Every neighbour search asks that tree for candidates before
     * checking endpoint distances exactly. Collect rebuilds the shared tree on each call and then
     * dispatches, so the tangent path relies on that tree matching its input. Each path works on
     * its own copy of the input and removes curves as it places them.
     */
    using Autodesk.Revit.DB;
    using RTree;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UltimateTopographyEditTool.Common.EnumsNS;
    using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

    namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS;

    internal class SurfaceFromEdgeCurveSetCollector : ISurfaceFromEdgeCurveSetCollector
    {
        private readonly IRectangleCreator _rectangleCreator;
        /// <summary>
        /// Rebuilt by Collect and by FindConnectedCurve; GetPossibleCurves reads whichever tree was
        /// built last.
        /// </summary>
        private RTree<Curve> _rTree;

        public SurfaceFromEdgeCurveSetCollector(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<List<Curve>> Collect(IList<Curve> curves, CurveSetType curveSetType)
        {
            // Built before dispatch because both grouping paths query _rTree; an unknown set type
            // still pays for the build and gets an empty result.
            _rTree = CollectRTree(curves);

            switch (curveSetType)
            {
                case CurveSetType.OneTangent:
                    return CollectByTangent(curves);

                case CurveSetType.AllConnected:
                    return CollectAllConnected(curves);

                default:
                    return new List<List<Curve>>();
            }
        }

        private RTree<Curve> CollectRTree(IList<Curve> curves)
        {
            RTree<Curve> rTree = new RTree<Curve>();

            foreach (Curve curve in curves)
            {
                // A later query only finds this curve if the query area meets the rectangle around
                // its tessellated points.
                Rectangle rectangle = GetRectangleFromCurve(curve);

                rTree.Add(rectangle, curve);
            }

            return rTree;
        }

        private Rectangle GetRectangleFromCurve(Curve curve)
        {
            IList<XYZ> points = curve.Tessellate();

            return _rectangleCreator.CreateRectangleFromPoints(points);
        }

        private IList<List<Curve>> CollectByTangent(IList<Curve> curves)
        {
            return CollectByTangentList(new HashSet<Curve>(curves));
        }

        private IList<List<Curve>> CollectAllConnected(IList<Curve> curves)
        {
            if (!curves.Any())
                return new List<List<Curve>>();

            return FindConnectedCurve(new HashSet<Curve>(curves)).ToList();
        }

        /// <summary>
        /// Flood fill: each outer pass seeds a group with the first remaining curve and grows it
        /// depth-first through curves whose endpoints lie within 0.01 of an endpoint of a curve
        /// already taken, so if A touches B and B touches C, all three end up together even when A
        /// and C never touch. The tree is rebuilt here so the method also works when called
        /// directly, and the passed set is emptied.
        /// </summary>
        public IList<List<Curve>> FindConnectedCurve(HashSet<Curve> curveList)
        {
            List<List<Curve>> groups = new List<List<Curve>>();

            _rTree = CollectRTree(curveList.ToList());

            while (curveList.Any())
            {
                HashSet<Curve> currentGroupOfCurves = new HashSet<Curve>();

                Stack<Curve> curveStack = new Stack<Curve>();
                Curve currentCurve = curveList.First();

                curveList.Remove(currentCurve);
                currentGroupOfCurves.Add(currentCurve);
                curveStack.Push(currentCurve);

                while (curveStack.Count > 0)
                {
                    Curve curve = curveStack.Pop();

                    // An unbound curve has no endpoints to compare, so it is skipped; as a seed it
                    // forms a group of its own, and the filter below never pushes one.
                    if (!curve.IsBound)
                        continue;

                    currentGroupOfCurves.Add(curve);
                    IList<XYZ> points = curve.Tessellate();
                    Rectangle endRectangle = _rectangleCreator.CreateRectangleFromPoints(points);

                    // The query area covers the whole curve, not just its ends, so the list is
                    // then narrowed to exact endpoint matches against curves that are still
                    // unassigned.
                    var possibleCurves = GetPossibleCurves(endRectangle)
                        .Except(new List<Curve> { curve })
                        .ToList()
                        .Where(possibleConnectedCurve =>
                        {
                            if (!possibleConnectedCurve.IsBound)
                                return false;

                            return possibleConnectedCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(0)) < 0.01 ||
                                   possibleConnectedCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 0.01 ||
                                   possibleConnectedCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.01 ||
                                   possibleConnectedCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(1)) < 0.01;
                        })
                        .Where(curveList.Contains)
                        .ToList();

                    foreach (var possibleCurve in possibleCurves)
                    {
                        curveStack.Push(possibleCurve);
                        // Removing at push time stops a curve from being pushed twice by two
                        // different neighbours.
                        curveList.Remove(possibleCurve);
                    }
                }

                groups.Add(currentGroupOfCurves.ToList());
            }

            return groups;
        }

        /// <summary>
        /// Builds chains one at a time: startCurve and endCurve hold the two outer curves, oriented
        /// in the chain's direction, and GetCurve is asked again and again to attach one more curve
        /// at either end until nothing fits. Candidates exclude only curves already in the current
        /// chain.
        /// </summary>
        private IList<List<Curve>> CollectByTangentList(HashSet<Curve> curveList)
        {
            Curve endCurve = null, startCurve = null;

            List<List<Curve>> groups = new List<List<Curve>>();

            while (curveList.Any())
            {
                Curve currentCurve = curveList.First();

                startCurve = currentCurve;
                endCurve = currentCurve;
                curveList.Remove(currentCurve);

                List<Curve> localGroup = new List<Curve> { currentCurve };

                while (true)
                {
                    var result = GetCurve(localGroup, endCurve, startCurve);

                    if (result.Item1 == null)
                        break;

                    Curve currentCurve1 = result.Item1;
                    curveList.Remove(currentCurve1);
                    localGroup.Add(currentCurve1);

                    // The group keeps the curve as stored, but the end tracker needs it running
                    // with the chain so that the next match uses the right free endpoint and
                    // tangent.
                    Curve currentCurve2 = result.Item3 ? currentCurve1.CreateReversed() : currentCurve1;

                    if (result.Item2 == 0)
                        startCurve = currentCurve2;

                    if (result.Item2 == 1)
                        endCurve = currentCurve2;
                }

                groups.Add(localGroup);
            }

            return groups;
        }

        /// <summary>
        /// Tries the chain end (index 1) before the start (index 0), and for each side tries the
        /// candidate as stored before trying it reversed; the first match wins. The tuple holds the
        /// curve, the side it extends and whether it was reversed, or a null curve when nothing
        /// fits.
        /// </summary>
        private (Curve?, int, bool) GetCurve(List<Curve> currenSet, Curve endCurve, Curve startCurve)
        {
            for (int endPointIndex = 1; endPointIndex >= 0; endPointIndex--)
            {
                for (int tryReverseFlag = 0; tryReverseFlag < 2; tryReverseFlag++)
                {
                    Curve? curve = AddCurve(currenSet, endPointIndex == 1 ? endCurve : startCurve, endPointIndex, tryReverseFlag == 1);

                    if (curve != null)
                        return (curve, endPointIndex, tryReverseFlag == 1);
                }
            }

            return (null, 0, false);
        }

        /// <summary>
        /// Looks for a curve outside the current chain that meets curve's given endpoint within
        /// 0.0045986 and is tangent to it there.
        /// </summary>
        private Curve? AddCurve(List<Curve> currenSet, Curve curve, int endPointIndex, bool reverse)
        {
            XYZ point = curve.GetEndPoint(endPointIndex);
            var endRectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> { point });

            var possibleCurves = GetPossibleCurves(endRectangle)
                .Where(x => currenSet.Contains(x) == false)
                .ToList();

            // Picks the candidate endpoint that must meet point. At the end side (1), an
            // unreversed candidate must meet it with its start (0). A reversed candidate must meet
            // it with its end (1), because reversing makes that end its start. At the start side
            // the roles swap: 1 unreversed, 0 reversed.
            int anotherIndex = reverse
                ? endPointIndex
                : (endPointIndex == 1 ? 0 : 1);

            // Arguments are ordered so that the first curve's end flows into the second curve's
            // start: chain end then candidate, or candidate then chain start.
            if (endPointIndex == 1)
                return possibleCurves.FirstOrDefault(x =>
                {
                    return x.GetEndPoint(anotherIndex).DistanceTo(point) < 0.0045986
                           && AreEndsTangentAndTypeSame(curve, reverse
                               ? x.CreateReversed()
                               : x);
                });

            return possibleCurves.FirstOrDefault(x =>
            {
                return x.GetEndPoint(anotherIndex).DistanceTo(point) < 0.0045986
                       && AreEndsTangentAndTypeSame(
                           reverse
                               ? x.CreateReversed()
                               : x, curve);
            });
        }

        private IList<Curve> GetPossibleCurves(Rectangle endRectangle)
        {
            // Concat keeps a curve returned by both queries twice; callers either take the first
            // match or apply Except, which drops duplicates.
            return _rTree.Intersects(endRectangle)
                .Concat(_rTree.Contains(endRectangle))
                .ToList();
        }

        /// <summary>
        /// Two curves continue each other only if both are line-like or neither is, and the plan
        /// tangent at the first curve's end matches the plan tangent at the second curve's start
        /// within 0.001. Because the tangents are normalized directions, a curve that doubles back
        /// does not match.
        /// </summary>
        public static bool AreEndsTangentAndTypeSame(Curve currentCurve, Curve nextCurve)
        {
            bool firstIsLine = IsLikeLine(currentCurve);
            bool secondIsLine = IsLikeLine(nextCurve);

            if (firstIsLine ^ secondIsLine)
                return false;

            XYZ tangentAtEnd1 = GetFlatTangentAtEnd(currentCurve, 1);
            XYZ tangentAtEnd2 = GetFlatTangentAtEnd(nextCurve, 0);

            return tangentAtEnd1.IsAlmostEqualTo(tangentAtEnd2, 0.001);
        }

        private static bool IsLikeLine(Curve curve)
        {
            if (curve is Line)
                return true;

            IList<XYZ> points = curve.Tessellate();

            if (!points.Any())
                return false;

            XYZ begin = points.FirstOrDefault();
            XYZ end = points.LastOrDefault();

            // Ends closer than 0.01, as on a closed curve, mean the curve does not count as
            // line-like.
            if (begin.DistanceTo(end) < 0.01)
                return false;

            Line line = Line.CreateBound(begin, end);

            List<XYZ> innerPoints = points.Except(new List<XYZ>() { begin, end }).ToList();

            if (!innerPoints.Any())
                return true;

            // Every inner tessellation point must lie within 0.01 of the chord between the ends,
            // so a very flat arc also counts as a line.
            return innerPoints.All(x => line.Project(x).XYZPoint.DistanceTo(x) < 0.01);
        }

        public static XYZ GetFlatTangentAtEnd(Curve curve, int end)
        {
            // With normalization off, BasisX is the raw first derivative at the end parameter.
            // Dropping Z and normalizing gives the direction in plan, so differences in slope are
            // ignored.
            Transform derivatives = curve.ComputeDerivatives(curve.GetEndParameter(end), false);
            XYZ basisX = derivatives.BasisX;
            return new XYZ(basisX.X, basisX.Y, 0.0).Normalize();
        }
    }

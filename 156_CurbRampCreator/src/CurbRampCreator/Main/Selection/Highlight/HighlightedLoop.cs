/*
 * Keeps one closed chain of curves, each wrapped in a HighlightedCurve tagged with the host id,
 * and turns two picked points into highlighted ranges, extracted curve pieces or ramp placement
 * data. Each picked point is matched to its nearest curve and projected to a normalized 0..1
 * parameter. When the two points fall on different curves, the loop is walked both ways by list
 * index, wrapping from the last index back to 0, and the shorter path wins. A path covers the
 * first curve from the start parameter to its end, whole curves in between, and the last curve
 * from its start to the end parameter. Highlight state lives in the HighlightedCurve objects, so
 * Highlight, FullHighlight and Unhighlight all act on that shared state.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Main.Selection.Highlight
{
    public class HighlightedLoop
    {
        /// <summary>
        /// Curves in loop order; every index used by the path logic refers to this list, and
        /// nothing in this class reorders it after construction.
        /// </summary>
        private readonly IList<HighlightedCurve> _highlightedCurves;
        /// <summary>
        /// Groups built from the curves by CurvesBL.SimplifyCurveList2; only GetNearestPart reads
        /// them.
        /// </summary>
        private readonly IList<HighlightedLoopPart> _highlightedLoopParts;
        /// <summary>
        /// Only set from outside through FullEdgeAsSpline; CombineAllCurvesToSpline returns its
        /// spline without storing it here.
        /// </summary>
        private Curve _fullCurveAsSpline;

        public HighlightedLoop(IList<Curve> curveList, ElementId hostId)
        {
            // ToList gives a fixed list, so IndexOf results and the indexes held in a TemporarySet
            // refer to the same positions for the loop's lifetime.
            _highlightedCurves = curveList.Select(curve => new HighlightedCurve(curve, hostId)).ToList();
            _highlightedLoopParts = CurvesBL.SimplifyCurveList2(_highlightedCurves);
            _fullCurveAsSpline = null;
        }

        /// <summary>
        /// All returns true for an empty loop, while IsAnyHighlighted returns false for it.
        /// </summary>
        public bool IsFullyHighlighted => _highlightedCurves.All(curve => curve.IsFullyHighlighted());
        public bool IsAnyHighlighted => _highlightedCurves.Any(curve => curve.IsAnyPartHighlighted);
        public Curve FullEdgeAsSpline
        {
            get => _fullCurveAsSpline;
            set => _fullCurveAsSpline = value;
        }

        /// <summary>
        /// Distance to the closest curve of the loop; Min throws InvalidOperationException when the
        /// loop has no curves.
        /// </summary>
        public double MinDistance(XYZ point)
        {
            var ret = _highlightedCurves.Select(curve => curve.Curve).Min(curve => curve.Distance(point));
            return ret;
        }

        /// <summary>
        /// Orders parts by their own closest-curve distance; returns null when there are no parts,
        /// and on a tie the earlier part wins because OrderBy is stable.
        /// </summary>
        public HighlightedLoopPart GetNearestPart(XYZ point)
        {
            var ret = _highlightedLoopParts.OrderBy(curve => curve.MinDistance(point)).FirstOrDefault();
            return ret;
        }

        /// <summary>
        /// Marks the stretch of the loop between two picked points as highlighted, adding to
        /// whatever highlight the curves already carry.
        /// </summary>
        public void Highlight(XYZ firstPoint, XYZ secondPoint)
        {
            HighlightedCurve firstCurve = GetCurveByPoint(firstPoint);
            HighlightedCurve secondCurve = GetCurveByPoint(secondPoint);
            // Both points are nearest the same curve. The three-argument call below binds to the
            // void overload of GetCurveBetweenPoints, which highlights, and not to the one with
            // the optional makeCut argument, because C# prefers the candidate that needs no
            // default arguments.
            if (firstCurve == secondCurve)
            {
                GetCurveBetweenPoints(firstCurve, firstPoint, secondPoint);
            }
            else
            {
                // forward walks up the list from the first point's curve to the second's, and back
                // walks up from the second's to the first's, so between them they cover both ways
                // round the closed loop.
                TemporarySet forward = GetTemporarySet(firstPoint, secondPoint);
                TemporarySet back = GetTemporarySet(secondPoint, firstPoint);
                // The comparison is strict, so equal lengths pick back; for example, forward 12.0
                // and back 12.0 gives back.
                TemporarySet correct = SumLenght(forward) < SumLenght(back) ? forward : back;
                UseTemporarySet(correct);
            }
        }

        /// <summary>
        /// Returns the pieces of curve covering the same stretch Highlight would mark, in walk
        /// order; the list is empty when the single-curve piece comes back null.
        /// </summary>
        public List<Curve> GetSplineBetweenPoints(XYZ firstPoint, XYZ secondPoint)
        {
            var ret = new List<Curve>();
            HighlightedCurve firstItem = GetCurveByPoint(firstPoint);
            HighlightedCurve secondItem = GetCurveByPoint(secondPoint);
            if (firstItem == secondItem)
            {
                // Passing makeCut explicitly selects the Curve-returning overload here.
                Curve temp = GetCurveBetweenPoints(firstItem, firstPoint, secondPoint, true);
                if (temp != null)
                {
                    ret.Add(temp);
                }

                return ret;
            }
            else
            {
                TemporarySet forward = GetTemporarySet(firstPoint, secondPoint);
                TemporarySet back = GetTemporarySet(secondPoint, firstPoint);
                TemporarySet correct = SumLenght(forward) < SumLenght(back) ? forward : back;
                ret.AddRange(MarkCurvesInTemporarySet(correct));
                return ret;
            }
        }

        /// <summary>
        /// Builds ramp placement data for two picked points: each point's projection, its curve
        /// index, normalized parameter, unit tangent and a vector across the curve, with the pair
        /// ordered into First and Second by the rules below.
        /// </summary>
        public TempDataFromSelection GetPointsOnCurves(XYZ firstPoint, XYZ secondPoint)
        {
            var data = new TempDataFromSelection();
            HighlightedCurve firstItem = GetCurveByPoint(firstPoint);
            HighlightedCurve secondItem = GetCurveByPoint(secondPoint);
            int firstCurveIndex = _highlightedCurves.IndexOf(firstItem);
            int secondCurveIndex = _highlightedCurves.IndexOf(secondItem);

            // Stays true when both points share a curve; otherwise it is cleared when CurvesBL
            // reports the shorter path's indexes as not neighbours (two-index path) or not
            // sequential (longer path).
            bool forwardTrajectorry = true;
            if (firstItem != secondItem)
            {
                TemporarySet forward = GetTemporarySet(firstPoint, secondPoint);
                TemporarySet back = GetTemporarySet(secondPoint, firstPoint);
                TemporarySet correct = SumLenght(forward) < SumLenght(back) ? forward : back;
                // A two-index path holds just the two end curves with nothing between them, so it
                // gets the neighbour test instead of the sequence test.
                if (correct.Indexes.Count == 2)
                {
                    if (!CurvesBL.IsIndexesAreNeighbours(correct.Indexes.ToList()))
                    {
                        forwardTrajectorry = false;
                    }
                }
                else
                {
                    if (!CurvesBL.IsSequential(correct.Indexes.ToList()))
                    {
                        forwardTrajectorry = false;
                    }
                }
            }

            // Project gives the closest point on the curve and its raw parameter; raw values
            // decide the order on a shared curve, and the normalized 0..1 values go into data.
            IntersectionResult firstIntersection = firstItem.Curve.Project(firstPoint);
            double firstRawParameter = firstIntersection.Parameter;
            double firstParameter = firstItem.Curve.ComputeNormalizedParameter(firstRawParameter);
            IntersectionResult secondIntersection = secondItem.Curve.Project(secondPoint);
            double secondRawParameter = secondIntersection.Parameter;
            double secondParameter = secondItem.Curve.ComputeNormalizedParameter(secondRawParameter);



            // Same curve: the point with the smaller raw parameter becomes First, so the pair
            // follows the curve's own direction.
            if (firstCurveIndex == secondCurveIndex)
            {
                // IsFirstLeft is set to false only in the branches where the picked points are
                // swapped; otherwise it keeps the value TempDataFromSelection starts with.
                if (firstRawParameter > secondRawParameter)
                {
                    data.IsFirstLeft = false;
                    data.FirstCurveIndex = secondCurveIndex;
                    data.Points.Add(secondIntersection.XYZPoint);
                    data.FirstParameter = secondParameter;
                    // With normalized set to true, ComputeDerivatives takes the 0..1 parameter,
                    // and BasisX of the result is the first derivative, i.e. the tangent. Crossing
                    // it with Z gives a vector perpendicular to both, to the right of travel: a
                    // tangent of (1,0,0) gives (1,0,0)×(0,0,1) = (0,-1,0).
                    data.FirstRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                        .Normalize();
                    data.FirstRampRunningVector =
                        data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    data.SecondCurveIndex = firstCurveIndex;
                    data.Points.Add(firstIntersection.XYZPoint);
                    data.SecondParameter = firstParameter;
                    data.SecondRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                        .Normalize();
                    data.SecondRampRunningVector =
                        data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                }
                else
                {
                    data.FirstCurveIndex = firstCurveIndex;
                    data.Points.Add(firstIntersection.XYZPoint);
                    data.FirstParameter = firstParameter;
                    data.FirstRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                        .Normalize();
                    data.FirstRampRunningVector =
                        data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    data.SecondCurveIndex = secondCurveIndex;
                    data.Points.Add(secondIntersection.XYZPoint);
                    data.SecondParameter = secondParameter;
                    data.SecondRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                        .Normalize();
                    data.SecondRampRunningVector =
                        data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                }
            }
            else
            {
                // Different curves: when forwardTrajectorry is true the lower-index point becomes
                // First, and when it is false the higher-index point does. For example, picks on
                // curves 3 and 1 with forwardTrajectorry true make curve 1's point First and set
                // IsFirstLeft to false.
                if (firstCurveIndex > secondCurveIndex)
                {
                    if (forwardTrajectorry)
                    {
                        data.IsFirstLeft = false;
                        data.FirstCurveIndex = secondCurveIndex;
                        data.Points.Add(secondIntersection.XYZPoint);
                        data.FirstParameter = secondParameter;
                        data.FirstRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                            .Normalize();
                        data.FirstRampRunningVector =
                            data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                        data.SecondCurveIndex = firstCurveIndex;
                        data.Points.Add(firstIntersection.XYZPoint);
                        data.SecondParameter = firstParameter;
                        data.SecondRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                            .Normalize();
                        data.SecondRampRunningVector =
                            data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                    else
                    {
                        data.FirstCurveIndex = firstCurveIndex;
                        data.Points.Add(firstIntersection.XYZPoint);
                        data.FirstParameter = firstParameter;
                        data.FirstRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                            .Normalize();
                        data.FirstRampRunningVector =
                            data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                        data.SecondCurveIndex = secondCurveIndex;
                        data.Points.Add(secondIntersection.XYZPoint);
                        data.SecondParameter = secondParameter;
                        data.SecondRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                            .Normalize();
                        data.SecondRampRunningVector =
                            data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                }
                else
                {
                    if (forwardTrajectorry)
                    {
                        data.FirstCurveIndex = firstCurveIndex;
                        data.Points.Add(firstIntersection.XYZPoint);
                        data.FirstParameter = firstParameter;
                        data.FirstRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                            .Normalize();
                        data.FirstRampRunningVector =
                            data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                        data.SecondCurveIndex = secondCurveIndex;
                        data.Points.Add(secondIntersection.XYZPoint);
                        data.SecondParameter = secondParameter;
                        data.SecondRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                            .Normalize();
                        data.SecondRampRunningVector =
                            data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                    else
                    {
                        data.IsFirstLeft = false;
                        data.FirstCurveIndex = secondCurveIndex;
                        data.Points.Add(secondIntersection.XYZPoint);
                        data.FirstParameter = secondParameter;
                        data.FirstRampRunningTangent = secondItem.Curve.ComputeDerivatives(data.FirstParameter, true).BasisX
                            .Normalize();
                        data.FirstRampRunningVector =
                            data.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                        data.SecondCurveIndex = firstCurveIndex;
                        data.Points.Add(firstIntersection.XYZPoint);
                        data.SecondParameter = firstParameter;
                        data.SecondRampRunningTangent = firstItem.Curve.ComputeDerivatives(data.SecondParameter, true).BasisX
                            .Normalize();
                        data.SecondRampRunningVector =
                            data.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Applies a path by highlighting interior curves in full, the first curve from StartParam
        /// to 1 and the last from 0 to EndParam. GetTemporarySet always puts both end indexes in,
        /// so Indexes has at least two entries and GetRange(1, Count - 2) is empty for a two-curve
        /// path.
        /// </summary>
        private void UseTemporarySet(TemporarySet temporarySet)
        {
            IEnumerable<HighlightedCurve> tempCurvesToHighlight = temporarySet.Indexes.ToList().GetRange(1, temporarySet.Indexes.Count - 2).Select(GetCurveByIndex);

            foreach (HighlightedCurve item in tempCurvesToHighlight)
            {
                item.Highlight(0, 1);
            }

            // first
            HighlightedCurve firstItem = _highlightedCurves[temporarySet.Indexes[0]];
            firstItem.Highlight(temporarySet.StartParam, 1);

            // last
            HighlightedCurve lastItem = _highlightedCurves[temporarySet.Indexes.Last()];
            lastItem.Highlight(0, temporarySet.EndParam);
        }

        /// <summary>
        /// Same walk as UseTemporarySet, but builds curve pieces in path order: the first curve's
        /// tail, interior curves whole and the last curve's head. Interior pieces use makeCut true
        /// and end pieces false, and null pieces are dropped.
        /// </summary>
        private List<Curve> MarkCurvesInTemporarySet(TemporarySet temporarySet)
        {
            var ret = new List<Curve>();

            // first
            HighlightedCurve firstItem = _highlightedCurves[temporarySet.Indexes[0]];
            Curve firstCurve = firstItem.CreateCurveBetweenPoints(temporarySet.StartParam, 1, false);
            if (firstCurve != null)
            {
                ret.Add(firstCurve);
            }

            IEnumerable<HighlightedCurve> tempCurvesToHighlight = temporarySet.Indexes.ToList().GetRange(1, temporarySet.Indexes.Count - 2).Select(GetCurveByIndexTmp);

            foreach (HighlightedCurve item in tempCurvesToHighlight)
            {
                Curve curve = item.CreateCurveBetweenPoints(0, 1, true);
                if(curve != null)
                {
                    ret.Add(curve);
                }               
            }

            // last
            HighlightedCurve lastItem = _highlightedCurves[temporarySet.Indexes.Last()];
            Curve lastCurve = lastItem.CreateCurveBetweenPoints(0, temporarySet.EndParam, false);
            if (lastCurve != null)
            {
                ret.Add(lastCurve);
            }

            return ret;
        }

        /// <summary>
        /// Path length used to pick the shorter way round. Interior curves count whole, and each
        /// end curve counts the piece CurvesBL.MakeSplit returns when split at the point for
        /// StartParam (with 1) or EndParam (with 0); a null piece adds 0. For example, interior
        /// lengths 4 and 6 plus end pieces 1.5 and 2 give 13.5.
        /// </summary>
        private double SumLenght(TemporarySet temporarySet)
        {
            var indexList = temporarySet.Indexes.ToList().GetRange(1, temporarySet.Indexes.Count - 2);
            double sum = indexList.Select(GetCurveByIndex2).Sum(x => x.Curve.Length);
            sum += CurvesBL.MakeSplit(_highlightedCurves[temporarySet.Indexes[0]].Curve,
                    _highlightedCurves[temporarySet.Indexes[0]].Curve.Evaluate(temporarySet.StartParam, true), 1)?.Length ?? 0;
            sum += CurvesBL.MakeSplit(
                    _highlightedCurves[temporarySet.Indexes.Last()].Curve,
                    _highlightedCurves[temporarySet.Indexes.Last()].Curve
                        .Evaluate(temporarySet.EndParam, true), 0)?.Length ?? 0;

            return sum;
        }

        /// <summary>
        /// Builds one way round the loop as [first curve index, indexes strictly between going up
        /// and wrapping past the end, second curve index], with the two points' normalized
        /// projection parameters as StartParam and EndParam. Calling it with the points swapped
        /// gives the other way round.
        /// </summary>
        private TemporarySet GetTemporarySet(XYZ firstPoint, XYZ secondPoint)
        {
            HighlightedCurve firstItem = GetCurveByPoint(firstPoint);
            HighlightedCurve secondItem = GetCurveByPoint(secondPoint);
            int firstIndex = _highlightedCurves.IndexOf(firstItem);
            int secondIndex = _highlightedCurves.IndexOf(secondItem);
            IList<int> indexes = GetIndexes(firstIndex, secondIndex, _highlightedCurves.Count - 1);
            var indexList = new List<int> { firstIndex };
            indexList.AddRange(indexes);
            indexList.Add(secondIndex);
            double firstRawParameter = firstItem.Curve.Project(firstPoint).Parameter;
            double firstParameter = firstItem.Curve.ComputeNormalizedParameter(firstRawParameter);
            double secondRawParameter = secondItem.Curve.Project(secondPoint).Parameter;
            double secondParameter = secondItem.Curve.ComputeNormalizedParameter(secondRawParameter);
            var temporarySet = new TemporarySet(indexList, firstParameter, secondParameter);
            return temporarySet;
        }

        /// <summary>
        /// Collects the indexes strictly between firstIndex and lastIndex, stepping up and wrapping
        /// from maxIndex to 0. With five curves (maxIndex 4), (3, 1) gives [4, 0] and (1, 3) gives
        /// [2]. If firstIndex equals lastIndex, the walk goes all the way round and returns every
        /// other index; lastIndex must lie in 0..maxIndex for the loop to stop.
        /// </summary>
        private IList<int> GetIndexes(int firstIndex, int lastIndex, int maxIndex)
        {
            var ret = new List<int>();
            int tempIndex = ((firstIndex == maxIndex) ? 0 : firstIndex + 1);
            while (true)
            {
                if (tempIndex == lastIndex)
                {
                    break;
                }

                ret.Add(tempIndex);
                tempIndex = tempIndex == maxIndex ? 0 : tempIndex + 1;
            };
            return ret;
        }

        /// <summary>
        /// Nearest curve by distance; the earliest curve in list order wins a tie, and an empty
        /// loop gives null.
        /// </summary>
        private HighlightedCurve GetCurveByPoint(XYZ point)
        {
            HighlightedCurve ret = _highlightedCurves.OrderBy(curve => curve.Curve.Distance(point)).FirstOrDefault();
            return ret;
        }

        /// <summary>
        /// Returns the piece of one curve between the two points' projections, ordered so that
        /// start ≤ end whichever point was picked first; normalized values 0.7 and 0.2 give the
        /// range 0.2..0.7.
        /// </summary>
        private Curve GetCurveBetweenPoints(HighlightedCurve curve, XYZ firstPoint, XYZ secondPoint, bool makeCut = false)
        {
            Curve ret = null;
            IntersectionResult firstPointstIntersection = curve.Curve.Project(firstPoint);
            double firstPointRawParameter = firstPointstIntersection.Parameter;
            double firstPointParameter = curve.Curve.ComputeNormalizedParameter(firstPointRawParameter);
            IntersectionResult secondIntersection = curve.Curve.Project(secondPoint);
            double secondRawParameter = secondIntersection.Parameter;
            double secondParameter = curve.Curve.ComputeNormalizedParameter(secondRawParameter);
            double start = Math.Min(firstPointParameter, secondParameter);
            double end = Math.Max(firstPointParameter, secondParameter);
            ret = (curve.CreateCurveBetweenPoints(start, end, makeCut));
            return ret;
        }

        /// <summary>
        /// Orders the range the same way as the overload above, but highlights it on the curve
        /// instead of building a piece.
        /// </summary>
        private void GetCurveBetweenPoints(HighlightedCurve curve, XYZ firstPoint, XYZ secondPoint)
        {
            IntersectionResult firstIntersection = curve.Curve.Project(firstPoint);
            double firstRawParameter = firstIntersection.Parameter;
            double firstParameter = curve.Curve.ComputeNormalizedParameter(firstRawParameter);
            IntersectionResult secondIntersection = curve.Curve.Project(secondPoint);
            double secondRawParameter = secondIntersection.Parameter;
            double secondParameter = curve.Curve.ComputeNormalizedParameter(secondRawParameter);
            double start = Math.Min(firstParameter, secondParameter);
            double end = Math.Max(firstParameter, secondParameter);
            curve.Highlight(start, end);
        }

        /// <summary>
        /// Highlights every curve over its whole 0..1 range.
        /// </summary>
        public void FullHighlight()
        {
            foreach (HighlightedCurve highlightedCurve in _highlightedCurves)
            {
                highlightedCurve.Highlight(0, 1);
            }
        }

        public void Unhighlight()
        {
            foreach (HighlightedCurve highlightedCurve in _highlightedCurves)
            {
                highlightedCurve.Unhighlight();
            }
        }

        /// <summary>
        /// Curves with a full or partial highlight, kept in loop order.
        /// </summary>
        public IList<HighlightedCurve> GetHighlightedCurvesWithParts()
        {
            return _highlightedCurves.Where(item => item.IsFullyHighlighted() || item.IsAnyPartHighlighted).ToList();
        }

        /// <summary>
        /// Joins every curve of the loop, highlighted or not, into one open HermiteSpline through
        /// their tessellation points, taken in list order.
        /// </summary>
        public Curve CombineAllCurvesToSpline()
        {
            Curve ret = null;
            var tessPointsList = new List<XYZ>();

            for (int i = 0; i < _highlightedCurves.Count; i++)
            {
                // For a Line, only the first and last of these points are kept; the points between
                // them are sampled from the line itself.
                var tessPointsTemp = _highlightedCurves[i].Curve.Tessellate().ToList();
                if (_highlightedCurves[i].Curve is Line line)
                {
                    // Each line gets 29 points: the start, then normalized parameters
                    // 0.001..0.006, 0.051..0.056, 0.501..0.503, 0.951..0.956 and 0.994..0.999,
                    // then the end. This gives the spline tightly packed points near both ends,
                    // near the 5% and 95% marks and at the middle of each straight run.
                    var tessPointsTemp2 = new List<XYZ>();

                    // начало 
                    tessPointsTemp2.Add(tessPointsTemp[0]);
                    // первые 6/1000
                    for (int j = 1; j <= 6; j++)
                    {
                        double param = 0 + 0.001 * j;
                        XYZ tempPoint = line.Evaluate(param, true);
                        tessPointsTemp2.Add(tempPoint);
                    }
                    // вторые 6/1000
                    for (int j = 1; j <= 6; j++)
                    {
                        double param = 0.05 + 0.001 * j;
                        XYZ tempPoint = line.Evaluate(param, true);
                        tessPointsTemp2.Add(tempPoint);
                    }
                    // центральные
                    for (int j = 1; j <= 3; j++)
                    {
                        double param = 0.5 + 0.001 * j;
                        XYZ tempPoint = line.Evaluate(param, true);
                        tessPointsTemp2.Add(tempPoint);
                    }
                    // предпоследние
                    for (int j = 1; j <= 6; j++)
                    {
                        double param = 0.95 + 0.001 * j;
                        XYZ tempPoint = line.Evaluate(param, true);
                        tessPointsTemp2.Add(tempPoint);
                    }
                    // последние 6/1000
                    for (int j = 6; j >= 1; j--)
                    {
                        double param = 1.0 - 0.001 * j;
                        XYZ tempPoint = line.Evaluate(param, true);
                        tessPointsTemp2.Add(tempPoint);
                    }
                    // конец
                    tessPointsTemp2.Add(tessPointsTemp[tessPointsTemp.Count - 1]);
                    tessPointsTemp = tessPointsTemp2;
                }

                // Every curve but the last drops its final point, and the next curve's first point
                // takes its place, which relies on each curve ending where the next begins. Two
                // lines give 28 + 29 = 57 points.
                if (i != _highlightedCurves.Count - 1)
                {
                    tessPointsTemp.RemoveAt(tessPointsTemp.Count - 1);
                }

                tessPointsList.AddRange(tessPointsTemp);
            }

            // Passing false keeps the spline open even though the curves form a loop, so its ends
            // meet only where the last point coincides with the first.
            ret = HermiteSpline.Create(tessPointsList, false);
            return ret;
        }

        /// <summary>
        /// Plain indexer lookups used as method groups in the Select calls of the path methods.
        /// </summary>
        private HighlightedCurve GetCurveByIndex(int index)
        {
            return _highlightedCurves[index];
        }

        private HighlightedCurve GetCurveByIndexTmp(int index)
        {
            return _highlightedCurves[index];
        }

        private HighlightedCurve GetCurveByIndex2(int index)
        {
            return _highlightedCurves[index];
        }
    }
}

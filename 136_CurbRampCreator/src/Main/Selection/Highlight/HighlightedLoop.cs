/*
 * Tracks highlight state over a loop of curves, all tagged with one host element id. It turns two
 * picked points into one of three results: a highlighted stretch, a list of trimmed curves, or
 * ordered endpoint data. Each picked point is matched to its nearest curve. When the two points
 * land on different curves, two walks around the loop are built as TemporarySet objects: first to
 * second, and second to first, each by increasing index with wrap-around. The shorter walk drives
 * highlighting or curve creation. The only state kept between calls is the highlight held by each
 * HighlightedCurve, the precomputed parts and the settable FullEdgeAsSpline.
 */
namespace CurbRampCreator.Main.Selection.Highlight
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using CurbRampCreator.Entities;
    using CurbRampCreator.Main.Geometry.BL;
    using CurbRampCreator.Main.Selection;

    public class HighlightedLoop
    {
        /// <summary>
        /// Curves in the order given to the constructor; every index used by the walks below refers
        /// to this list.
        /// </summary>
        private readonly IList<HighlightedCurve> curves;
        /// <summary>
        /// Groups built from the wrapped curves by CurvesBL.SimplifyCurveList2; used here only for
        /// nearest-part lookup.
        /// </summary>
        private readonly IList<HighlightedLoopPart> parts;
        /// <summary>
        /// Backing value for FullEdgeAsSpline; null until a caller sets it, and
        /// CombineAllCurvesToSpline does not assign it.
        /// </summary>
        private Curve fullCurve;

        public HighlightedLoop(IList<Curve> curveList, ElementId hostId)
        {
            // Each curve gets its own HighlightedCurve carrying the same host id; the parts are
            // built from this wrapped list on the next line.
            this.curves = curveList.Select(x => new HighlightedCurve(x, hostId)).ToList();
            this.parts = CurvesBL.SimplifyCurveList2(this.curves);
            this.fullCurve = null;
        }

        /// <summary>
        /// True for a loop with no curves, since All over no elements is true.
        /// </summary>
        public bool IsFullyHighlighted => this.curves.All(x => x.IsFullyHighlighted());

        public bool IsAnyHighlighted => this.curves.Any(x => x.IsAnyHighlighted());

        public Curve FullEdgeAsSpline
        {
            get => this.fullCurve;
            set => this.fullCurve = value;
        }

        /// <summary>
        /// Smallest distance from the point to any curve of the loop; Min throws
        /// InvalidOperationException if the loop has no curves.
        /// </summary>
        public double MinDistance(XYZ point)
        {
            var distance = this.curves
                .Select(x => x.Curve)
                .Min(x => x.Distance(point));
            return distance;
        }

        /// <summary>
        /// Sorts parts by their own MinDistance and takes the first, so on a tie the earlier part
        /// wins; returns null when there are no parts.
        /// </summary>
        public HighlightedLoopPart GetNearestPart(XYZ point)
        {
            var nearestPart = this.parts
                .OrderBy(x => x.MinDistance(point))
                .FirstOrDefault();
            return nearestPart;
        }

        /// <summary>
        /// Both points snap to their nearest curves. On a shared curve only the span between the
        /// two projections is marked, whatever the pick order. On different curves both walks are
        /// measured and the shorter is marked. When both walks have equal length, the second walk
        /// (from secondPoint back to firstPoint) is used, because the comparison is strict.
        /// </summary>
        public void Highlight(XYZ firstPoint, XYZ secondPoint)
        {
            var startCurve = this.FindCurve(firstPoint);
            var endCurve = this.FindCurve(secondPoint);

            // Compares the wrapper objects, so this holds only when both points snapped to the
            // same list entry.
            if (startCurve == endCurve)
            {
                this.HighlighOneCurve(startCurve, firstPoint, secondPoint);
            }
            else
            {
                var set1 = this.GetSetsOfCurves(firstPoint, secondPoint);
                var set2 = this.GetSetsOfCurves(secondPoint, firstPoint);
                // Example with four curves, first point on curve 1 and second on curve 3: set1
                // walks 1,2,3 and set2 walks 3,0,1, and the one with less CalcLength wins.
                var set = this.CalcLength(set1) < this.CalcLength(set2) ? set1 : set2;
                this.HighlightPartOfSplit(set);
            }
        }

        /// <summary>
        /// Builds trimmed geometry for the same stretch Highlight would mark, without changing
        /// highlight state. The multi-curve case returns pieces in walk order: first curve,
        /// interior curves, last curve. Null pieces are dropped, so the list can be empty.
        /// </summary>
        public List<Curve> GetSplineBetweenPoints(XYZ firstPoint, XYZ secondPoint)
        {
            var roomCurves = new List<Curve>();

            var startCurve = this.FindCurve(firstPoint);
            var endCurve = this.FindCurve(secondPoint);

            if (startCurve == endCurve)
            {
                var betweenCurve = this.CreateCurveBetweenTwoPoints(startCurve, firstPoint, secondPoint, true);
                if (betweenCurve != null)
                {
                    roomCurves.Add(betweenCurve);
                }

                return roomCurves;
            }
            else
            {
                var set1 = this.GetSetsOfCurves(firstPoint, secondPoint);
                var set2 = this.GetSetsOfCurves(secondPoint, firstPoint);
                var set = this.CalcLength(set1) < this.CalcLength(set2) ? set1 : set2;
                roomCurves.AddRange(this.CreateSplineMakeSplit(set));

                return roomCurves;
            }
        }

        /// <summary>
        /// Projects both picked points onto their nearest curves and fills one
        /// TempDataFromSelection. For each end it records the curve index, projected point,
        /// normalized parameter, unit tangent and that tangent crossed with the Z axis. Which end
        /// is stored as First depends on the curve indexes and on the order check of the shorter
        /// walk. IsFirstLeft is set false only in the branches that store the second picked point
        /// first.
        /// </summary>
        public TempDataFromSelection GetPointsOnCurves(XYZ firstPoint, XYZ secondPoint)
        {
            var temp = new TempDataFromSelection();
            var startCurve = this.FindCurve(firstPoint);
            var endCurve = this.FindCurve(secondPoint);

            var startCurveIndex = this.curves.IndexOf(startCurve);
            var endCurveIndex = this.curves.IndexOf(endCurve);
            // Stays true when both points share a curve; otherwise the shorter walk, chosen as in
            // Highlight, decides it.
            var isCorrectOrder = true;
            if (startCurve != endCurve)
            {
                var set1 = this.GetSetsOfCurves(firstPoint, secondPoint);
                var set2 = this.GetSetsOfCurves(secondPoint, firstPoint);
                var set = this.CalcLength(set1) < this.CalcLength(set2) ? set1 : set2;
                // A two-entry walk has no interior curves, so it is checked with
                // IsIndexesAreNeighbours; longer walks go through IsSequential.
                if (set.Indexes.Count == 2)
                {
                    if (!CurvesBL.IsIndexesAreNeighbours(set.Indexes.ToList()))
                    {
                        isCorrectOrder = false;
                    }
                }
                else
                {
                    if (!CurvesBL.IsSequential(set.Indexes.ToList()))
                    {
                        isCorrectOrder = false;
                    }
                }
            }

            // The raw parameter drives the same-curve ordering test below. The normalized one goes
            // into the result and into ComputeDerivatives, which is called with its normalized
            // flag set to true.
            var startProject = startCurve.Curve.Project(firstPoint);
            var startParam = startProject.Parameter;

            var startNormalizedParam = startCurve.Curve.ComputeNormalizedParameter(startParam);

            var endProject = endCurve.Curve.Project(secondPoint);
            var endParam = endProject.Parameter;
            var endNormalizedParam = endCurve.Curve.ComputeNormalizedParameter(endParam);

            // Same curve: the point with the smaller raw parameter is stored first, so in this
            // branch First precedes Second along the curve.
            if (startCurveIndex == endCurveIndex)
            {
                if (startParam > endParam)
                {
                    temp.IsFirstLeft = false;
                    temp.FirstCurveIndex = endCurveIndex;
                    temp.Points.Add(endProject.XYZPoint);
                    temp.FirstParameter = endNormalizedParam;
                    // BasisX of the derivative transform is the first derivative, normalized to a
                    // unit tangent; crossing it with BasisZ turns it a quarter turn clockwise in
                    // plan, e.g. tangent (1,0,0) gives (0,-1,0).
                    temp.FirstRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                    temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                    temp.SecondCurveIndex = startCurveIndex;
                    temp.Points.Add(startProject.XYZPoint);
                    temp.SecondParameter = startNormalizedParam;
                    temp.SecondRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                    temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                }
                else
                {
                    temp.FirstCurveIndex = startCurveIndex;
                    temp.Points.Add(startProject.XYZPoint);
                    temp.FirstParameter = startNormalizedParam;
                    temp.FirstRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                    temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                    temp.SecondCurveIndex = endCurveIndex;
                    temp.Points.Add(endProject.XYZPoint);
                    temp.SecondParameter = endNormalizedParam;
                    temp.SecondRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                    temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                }
            }
            else
            {
                // Different curves: with isCorrectOrder true the point on the lower-indexed curve
                // is stored first, with false the one on the higher-indexed curve. Example: start
                // on curve 3, end on curve 1 and the order check passes, so curve 1's point
                // becomes First and IsFirstLeft becomes false.
                if (startCurveIndex > endCurveIndex)
                {
                    if (isCorrectOrder)
                    {
                        temp.IsFirstLeft = false;
                        temp.FirstCurveIndex = endCurveIndex;
                        temp.Points.Add(endProject.XYZPoint);
                        temp.FirstParameter = endNormalizedParam;
                        temp.FirstRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                        temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                        temp.SecondCurveIndex = startCurveIndex;
                        temp.Points.Add(startProject.XYZPoint);
                        temp.SecondParameter = startNormalizedParam;
                        temp.SecondRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                        temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                    else
                    {
                        temp.FirstCurveIndex = startCurveIndex;
                        temp.Points.Add(startProject.XYZPoint);
                        temp.FirstParameter = startNormalizedParam;
                        temp.FirstRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                        temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                        temp.SecondCurveIndex = endCurveIndex;
                        temp.Points.Add(endProject.XYZPoint);
                        temp.SecondParameter = endNormalizedParam;
                        temp.SecondRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                        temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                }
                else
                {
                    if (isCorrectOrder)
                    {
                        temp.FirstCurveIndex = startCurveIndex;
                        temp.Points.Add(startProject.XYZPoint);
                        temp.FirstParameter = startNormalizedParam;
                        temp.FirstRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                        temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                        temp.SecondCurveIndex = endCurveIndex;
                        temp.Points.Add(endProject.XYZPoint);
                        temp.SecondParameter = endNormalizedParam;
                        temp.SecondRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                        temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                    else
                    {
                        temp.IsFirstLeft = false;
                        temp.FirstCurveIndex = endCurveIndex;
                        temp.Points.Add(endProject.XYZPoint);
                        temp.FirstParameter = endNormalizedParam;
                        temp.FirstRampRunningTangent = endCurve.Curve.ComputeDerivatives(temp.FirstParameter, true).BasisX.Normalize();
                        temp.FirstRampRunningVector = temp.FirstRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();

                        temp.SecondCurveIndex = startCurveIndex;
                        temp.Points.Add(startProject.XYZPoint);
                        temp.SecondParameter = startNormalizedParam;
                        temp.SecondRampRunningTangent = startCurve.Curve.ComputeDerivatives(temp.SecondParameter, true).BasisX.Normalize();
                        temp.SecondRampRunningVector = temp.SecondRampRunningTangent.CrossProduct(XYZ.BasisZ).Normalize();
                    }
                }
            }

            return temp;
        }

        /// <summary>
        /// Marks the chosen walk: interior curves fully, the first curve from the picked parameter
        /// to 1, and the last curve from 0 to the picked parameter. This treats each curve as
        /// running from 0 to 1 in increasing index order around the loop. A walk holds at least the
        /// start and end index, so the GetRange count is never negative.
        /// </summary>
        private void HighlightPartOfSplit(TemporarySet set)
        {
            var curvesBetween = set.Indexes.ToList().GetRange(1, set.Indexes.Count - 2).Select(this.GetCurveByIndex);
            foreach (var betwenCurve in curvesBetween)
            {
                betwenCurve.Highlight(0, 1);
            }

            var beginningCurve = this.curves[set.Indexes[0]];
            beginningCurve.Highlight(set.StartParam, 1);

            var endCurve = this.curves[set.Indexes.Last()];
            endCurve.Highlight(0, set.EndParam);
        }

        /// <summary>
        /// Mirrors HighlightPartOfSplit but returns new curves instead of marking them. The trimmed
        /// end pieces pass false as the last flag of CreateCurveBetweenPoints, and the whole
        /// interior curves pass true; null results are skipped.
        /// </summary>
        private List<Curve> CreateSplineMakeSplit(TemporarySet set)
        {
            var roomCurves = new List<Curve>();

            var beginningCurve = this.curves[set.Indexes[0]];
            var curve1 = beginningCurve.CreateCurveBetweenPoints(set.StartParam, 1, false);
            if (curve1 != null)
            {
                roomCurves.Add(curve1);
            }

            var curvesBetween = set.Indexes.ToList().GetRange(1, set.Indexes.Count - 2).Select(this.GetCurveByIndex);
            foreach (var betwenCurve in curvesBetween)
            {
                var curve2 = betwenCurve.CreateCurveBetweenPoints(0, 1, true);
                if (curve2 != null)
                {
                    roomCurves.Add(curve2);
                }
            }

            var endCurve = this.curves[set.Indexes.Last()];
            var curve3 = endCurve.CreateCurveBetweenPoints(0, set.EndParam, false);
            if (curve3 != null)
            {
                roomCurves.Add(curve3);
            }

            return roomCurves;
        }

        /// <summary>
        /// Walk length is the full Length of each interior curve plus two trimmed pieces. MakeSplit
        /// is called on the first curve at StartParam with 1, and on the last curve at EndParam
        /// with 0, matching the spans HighlightPartOfSplit marks. A null split adds zero.
        /// </summary>
        private double CalcLength(TemporarySet set)
        {
            var betweenCurves = set.Indexes.ToList().GetRange(1, set.Indexes.Count - 2);
            var length = betweenCurves.Select(this.GetCurveByIndex).Sum(x => x.Length);
            length += CurvesBL.MakeSplit(this.curves[set.Indexes[0]].Curve, this.curves[set.Indexes[0]].Curve.Evaluate(set.StartParam, true), 1)?.Length ?? 0;
            length += CurvesBL.MakeSplit(this.curves[set.Indexes.Last()].Curve, this.curves[set.Indexes.Last()].Curve.Evaluate(set.EndParam, true), 0)?.Length ?? 0;
            return length;
        }

        /// <summary>
        /// Builds the walk from the curve nearest firstPoint to the curve nearest secondPoint by
        /// increasing index with wrap-around. StartParam belongs to firstPoint and EndParam to
        /// secondPoint, so swapping the arguments gives the opposite walk. The callers here use it
        /// only when the two curves differ.
        /// </summary>
        private TemporarySet GetSetsOfCurves(XYZ firstPoint, XYZ secondPoint)
        {
            var startCurve = this.FindCurve(firstPoint);
            var endCurve = this.FindCurve(secondPoint);
            var startCurveIndex = this.curves.IndexOf(startCurve);
            var endCurveIndex = this.curves.IndexOf(endCurve);

            var indexesBetween = this.SetIndexes(startCurveIndex, endCurveIndex, this.curves.Count - 1);

            var set = new List<int> { startCurveIndex };
            set.AddRange(indexesBetween);
            set.Add(endCurveIndex);

            var startProject = startCurve.Curve.Project(firstPoint);
            var startParam = startProject.Parameter;

            var startNormalizedParam = startCurve.Curve.ComputeNormalizedParameter(startParam);

            var endProject = endCurve.Curve.Project(secondPoint);
            var endParam = endProject.Parameter;
            var endNormalizedParam = endCurve.Curve.ComputeNormalizedParameter(endParam);

            var roomCurves = new TemporarySet(set, startNormalizedParam, endNormalizedParam);
            return roomCurves;
        }

        /// <summary>
        /// Lists the indexes strictly between start and end, stepping up and wrapping from max to
        /// 0; end itself is left out. Example with max 3: start 3 and end 1 gives [0]; start 1 and
        /// end 2 gives an empty list. The loop stops only on reaching end, so end has to lie in
        /// 0..max.
        /// </summary>
        private IList<int> SetIndexes(int start, int end, int max)
        {
            var list = new List<int>();
            var ind = start == max ? 0 : start + 1;

            while (true)
            {
                if (ind == end)
                {
                    break;
                }

                list.Add(ind);

                ind = ind == max ? 0 : ind + 1;
            }

            return list;
        }

        /// <summary>
        /// Nearest curve by distance; OrderBy is stable, so on a tie the earliest curve in the list
        /// is picked. Null if the loop is empty.
        /// </summary>
        private HighlightedCurve FindCurve(XYZ point)
        {
            var containedCurve = this.curves.OrderBy(x => x.Curve.Distance(point)).FirstOrDefault();
            return containedCurve;
        }

        /// <summary>
        /// Projects both points onto the one curve and passes the normalized parameters in
        /// ascending order, so pick order does not matter.
        /// </summary>
        private Curve CreateCurveBetweenTwoPoints(HighlightedCurve curve, XYZ firstPoint, XYZ secondPoint, bool isCorrectOrder)
        {
            Curve result = null;
            var projectStart = curve.Curve.Project(firstPoint);
            var startParam = projectStart.Parameter;
            var startNormalizedParam = curve.Curve.ComputeNormalizedParameter(startParam);

            var projectEnd = curve.Curve.Project(secondPoint);
            var endParam = projectEnd.Parameter;
            var endNormalizedParam = curve.Curve.ComputeNormalizedParameter(endParam);

            var beginningParam = Math.Min(startNormalizedParam, endNormalizedParam);
            var endingParam = Math.Max(startNormalizedParam, endNormalizedParam);

            result = curve.CreateCurveBetweenPoints(beginningParam, endingParam, isCorrectOrder);
            return result;
        }

        /// <summary>
        /// Same projection and ordering as CreateCurveBetweenTwoPoints, but marks the span on the
        /// curve instead of building geometry.
        /// </summary>
        private void HighlighOneCurve(HighlightedCurve curve, XYZ firstPoint, XYZ secondPoint)
        {
            var projectStart = curve.Curve.Project(firstPoint);
            var startParam = projectStart.Parameter;
            var startNormalizedParam = curve.Curve.ComputeNormalizedParameter(startParam);

            var projectEnd = curve.Curve.Project(secondPoint);
            var endParam = projectEnd.Parameter;
            var endNormalizedParam = curve.Curve.ComputeNormalizedParameter(endParam);

            var beginningParam = Math.Min(startNormalizedParam, endNormalizedParam);
            var endingParam = Math.Max(startNormalizedParam, endNormalizedParam);

            curve.Highlight(beginningParam, endingParam);
        }

        public void FullHighlight()
        {
            foreach (var curve in this.curves)
            {
                curve.Highlight(0, 1);
            }
        }

        public void Unhighlight()
        {
            foreach (var curve in this.curves)
            {
                curve.Unhighlight();
            }
        }

        /// <summary>
        /// Returns only curves with a partial highlight; curves that are fully marked or not marked
        /// at all are left out.
        /// </summary>
        public IList<HighlightedCurve> GetHighlightedCurvesWithParts()
        {
            var highlightedCurves = this.curves
                .Where(x => x.IsAnyHighlighted() && !x.IsFullyHighlighted())
                .ToList();
            return highlightedCurves;
        }

        /// <summary>
        /// Samples every curve into one point list in list order and fits a single Hermite spline
        /// through it. The spline is only returned.
        /// </summary>
        public Curve CombineAllCurvesToSpline()
        {
            Curve spline = null;
            var hermitePoints = new List<XYZ>();

            for (var j = 0; j < this.curves.Count; j++)
            {
                var tempList = this.curves[j].Curve.Tessellate().ToList();

                // if only line, too low tolerance
                if (this.curves[j].Curve is Line lineCruve)
                {
                    // Replaces the line's tessellation with 29 points: its two endpoints, plus
                    // samples at normalized 0.001 to 0.006, 0.051 to 0.056, 0.501 to 0.503, 0.951
                    // to 0.956 and 0.994 to 0.999, in increasing order along the line.
                    var startList = new List<XYZ>();
                    startList.Add(tempList[0]);
                    for (var i = 1; i <= 6; i++)
                    {
                        var param = 0.0 + (0.001 * i);
                        var p1 = lineCruve.Evaluate(param, true);
                        startList.Add(p1);
                    }

                    for (var i = 1; i <= 6; i++)
                    {
                        var param = 0.05 + (0.001 * i);
                        var p1 = lineCruve.Evaluate(param, true);
                        startList.Add(p1);
                    }

                    for (var i = 1; i <= 3; i++)
                    {
                        var param = 0.5 + (0.001 * i);
                        var p1 = lineCruve.Evaluate(param, true);
                        startList.Add(p1);
                    }

                    for (var i = 1; i <= 6; i++)
                    {
                        var param = 0.95 + (0.001 * i);
                        var p1 = lineCruve.Evaluate(param, true);
                        startList.Add(p1);
                    }

                    for (var i = 6; i >= 1; i--)
                    {
                        var param = 1.0 - (0.001 * i);
                        var p1 = lineCruve.Evaluate(param, true);
                        startList.Add(p1);
                    }

                    startList.Add(tempList[tempList.Count - 1]);

                    tempList = startList;
                }

                // Drops the last point of every curve but the final one, so a junction shared with
                // the next curve's first point is not listed twice.
                if (j != this.curves.Count - 1)
                {
                    tempList.RemoveAt(tempList.Count - 1);
                }

                hermitePoints.AddRange(tempList);
            }

            // Passing false makes the spline open, so its first and last samples are not joined.
            spline = HermiteSpline.Create(hermitePoints, false);
            return spline;
        }

        /// <summary>
        /// Used as a method group in the Select calls over walk indexes.
        /// </summary>
        private HighlightedCurve GetCurveByIndex(int index)
        {
            var curve = this.curves[index];
            return curve;
        }
    }
}

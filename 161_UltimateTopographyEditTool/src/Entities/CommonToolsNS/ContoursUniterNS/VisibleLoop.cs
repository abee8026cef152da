/*
 * Models a closed loop of Revit curves that can be cut at two points and then divided into the two
 * runs of curves lying between those points. Each cut resolves an ICurveSplitter from the IoC
 * container and puts the fragments in place of the cut curve, so list order still follows the
 * loop. TakeCurvesBetween depends on that order: it walks the list cyclically from the curve
 * starting at one point to the curve ending at the other. The constructor also samples every curve
 * into points once.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS {

    internal class VisibleLoop {
        /// <summary>
        /// The list passed to the constructor, not a copy; splitting removes and inserts items in
        /// it, so it must be modifiable.
        /// </summary>
        public IList<Curve> Curves { get; }


        /// <summary>
        /// Sample points per curve, built once in the constructor.
        /// </summary>
        private readonly Dictionary<Curve, HashSet<XYZ>> _curveToPointsDict;
        /// <summary>
        /// Largest spacing between sample points on a line; cast to int it is also the one trailing
        /// point dropped per curve.
        /// </summary>
        private const double Step = 1d;
        private readonly List<XYZ> _points;

        public VisibleLoop(IList<Curve> curves) {
            Curves = curves;
            
            _curveToPointsDict = GetCurveToPointsDict();
            _points = _curveToPointsDict
                .SelectMany(s=>s.Value).ToList();
        }

        private Dictionary<Curve, HashSet<XYZ>> GetCurveToPointsDict() {
            return Curves.Select(s => (s, TessellateCurve(s)))
                .ToDictionary(
                    x => x.s,
                    x => x.Item2.Take(x.Item2.Count - (int)Step)
                        .ToHashSet());
        }



        private Dictionary<XYZ, int> InitDict() {
            return Curves.Select(TessellateCurve)
                .SelectMany(s => s.Take(s.Count - (int)Step))
                .Select((s, index) => (s, index))
                .ToDictionary(s => s.s, s => s.index);
        }

        /// <summary>
        /// Lines get evenly spaced samples; other curve types use Revit's own Tessellate.
        /// </summary>
        private IList<XYZ> TessellateCurve(Curve curve) {
            if(curve is Line line) {
                return TessellateLine(line);
            }
            return curve.Tessellate();
        }


        private IList<XYZ> TessellateLine(Line line) {
            if(line.Length < Step) {
                return line.Tessellate();
            }
            
            // One more cut than whole steps keeps spacing below Step: for length 3.5, nCuts = 4
            // and tck = 0.875, giving points at 0, 0.875, 1.75 and 2.625.
            int nCuts = (int)(line.Length / Step) + 1;
            double tck = line.Length / nCuts;
            var startPoint = line.GetEndPoint(0);
            
            var direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();

            List<XYZ> result = new List<XYZ>();
            for(int i =0;i < nCuts;i++) {
                var nextPoint = startPoint + i * direction * tck;
                result.Add(nextPoint);
            }
            
            // The exact end point is added last instead of being computed, so the 3.5 example
            // returns five points.
            result.Add(line.GetEndPoint(1));
            return result;
        }

        public IList<VisiblePoint> GetVisiblePoints() {
            List<VisiblePoint> list = new List<VisiblePoint>();
            return list;
        }

        private void SplitCurve(Curve firstCurve, XYZ firstPoint) {
            var curveSplitter = IoCContainer.ResolveMain<ICurveSplitter>();
            // Null fragments are dropped before insertion.
            var replacement = curveSplitter.Split(firstCurve, firstPoint);
            List<Curve> fragments = replacement.Where(x=>
                x != null).ToList();
            var index = Curves.IndexOf(firstCurve);
            Curves.RemoveAt(index);

            // Fragments go in at the old index in the splitter's order. If the curve isn't in the
            // list, IndexOf returns -1 and RemoveAt throws.
            for(int i =0;i < fragments.Count;i++) {
                Curves.Insert(index + i, fragments[i]);
            }
        }

        private void SplitOneCurve(Curve curve, XYZ firstPoint, XYZ secondPoint) {
            var curveSplitter = IoCContainer.ResolveMain<ICurveSplitter>();
            var replacement = curveSplitter.Split(curve, firstPoint, secondPoint);
            List<Curve> fragments = replacement.Where(x =>
                x != null).ToList();
            var index = Curves.IndexOf(curve);
            Curves.RemoveAt(index);

            for(int i = 0; i < fragments.Count; i++) {
                Curves.Insert(index + i, fragments[i]);
            }
        }

        /// <summary>
        /// Picks the curve whose projection of the point lies closest, among curves within the
        /// tolerance; returns null when none is that close.
        /// </summary>
        private Curve GetCurveByPoint(XYZ point) {
            return Curves
                .Where(x => x.Project(point).XYZPoint.DistanceTo(point) < 5.UnitsConverter().FootToMilimeter())
                .OrderBy(x => x.Project(point).XYZPoint.DistanceTo(point))
                .FirstOrDefault();
        }

        public (IList<Curve>, IList<Curve>) SplitAndTakeCurvesBetween(XYZ firstPoint, XYZ secondPoint) {
            
            var firstCurve = GetCurveByPoint(firstPoint);
            var secondCurve = GetCurveByPoint(secondPoint);

            // When both points fall on one curve, it is split once at both points.
            if(firstCurve == secondCurve) {
                SplitOneCurve(firstCurve, firstPoint, secondPoint);
            } else {
                SplitCurve(firstCurve, firstPoint);
                SplitCurve(secondCurve, secondPoint);
            }

            return TakeCurvesBetween(firstPoint, secondPoint);
        }

        public void Split(XYZ firstPoint, XYZ secondPoint) {
            var firstCurve = GetCurveByPoint(firstPoint);
            var secondCurve = GetCurveByPoint(secondPoint);

            if(firstCurve == secondCurve) {
                SplitOneCurve(firstCurve, firstPoint, secondPoint);
            } else {
                SplitCurve(firstCurve, firstPoint);
                SplitCurve(secondCurve, secondPoint);
            }
        }



        /// <summary>
        /// SelectedCurves runs from firstPoint to secondPoint; RestCurves runs from secondPoint
        /// back to firstPoint, the other side of the loop.
        /// </summary>
        public (IList<Curve> SelectedCurves, IList<Curve> RestCurves) TakeCurvesBetween(XYZ firstPoint, XYZ secondPoint) {
            var firstShoot = CollectCurvesInside(firstPoint, secondPoint);
            var secondShoot = CollectCurvesInside(secondPoint, firstPoint);
            return (firstShoot, secondShoot);

        }



        /// <summary>
        /// Precondition: a curve must start near firstPoint and another end near secondPoint.
        /// Without the second, secondCurveIndex is -1 and the walk below never stops.
        /// </summary>
        private IList<Curve> CollectCurvesInside(XYZ firstPoint, XYZ secondPoint) {
            var firstCurve = Curves
                .Where(x => x.GetEndPoint(0).DistanceTo(firstPoint) < 5.UnitsConverter().FootToMilimeter())
                .OrderBy(x => x.GetEndPoint(0).DistanceTo(firstPoint))
                .FirstOrDefault();

            var secondCurve = Curves
                .Where(x => x.GetEndPoint(1).DistanceTo(secondPoint) < 5.UnitsConverter().FootToMilimeter())
                .OrderBy(x => x.GetEndPoint(1).DistanceTo(secondPoint))
                .FirstOrDefault();


            var firstCurveIndex = Curves.IndexOf(firstCurve);
            var secondCurveIndex = Curves.IndexOf(secondCurve);
            List<int> indexes = new List<int>() {
                firstCurveIndex
            };
            var targetPoint = indexes.Last();
            // Steps forward and wraps from the last index to 0. With five curves, start index 3
            // and end index 1, it collects 3, 4, 0, 1.
            while(targetPoint != secondCurveIndex) {
                var next = targetPoint == Curves.Count - 1
                    ? 0
                    : targetPoint + 1;
                indexes.Add(next);
                targetPoint = next;
            }
            return indexes
                .Select(s => Curves[s])
                .ToList();
        }
    }
}

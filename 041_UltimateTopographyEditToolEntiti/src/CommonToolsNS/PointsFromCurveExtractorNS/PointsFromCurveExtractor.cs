/*
 * Turns each input curve into an ordered point list made of its tessellation points plus the
 * points where it crosses the topo element's borders. The borders are passed through
 * GeomUtils.FlatCurve, rebuilt as closed loops of straight segments, and sent with all curves to
 * the sketch intersector in one call. Each curve's points are then deduplicated by the comparer
 * and sorted by their parameter along that curve.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsFromCurveExtractorNS
{
    internal class PointsFromCurveExtractor : IPointsFromCurveExtractor
    {
        private readonly IToposolidSketchIntersector _toposolidSketchIntersector;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;

        public PointsFromCurveExtractor (IToposolidSketchIntersector toposolidSketchIntersector,
            IRTreeXYZComparer rTreeXyzComparer)
        {
            _toposolidSketchIntersector = toposolidSketchIntersector;
            _rTreeXyzComparer = rTreeXyzComparer;
        }

        public IList<IList<XYZ>> Extract (ITopoElement topoElement, IList<Curve> curves)
        {
            // An empty curve list returns early, so the element's borders are never read.
            if (!curves.Any())
                return new List<IList<XYZ>>();

            IList<IList<XYZ>> sketchIntersectionPoints = SketchIntersectionPoints(topoElement, curves);
            // The index pairs each curve with the intersection list at the same position, so this
            // expects one list per curve, in the same order.
            return curves.Select((s, index) => GetPointsFromCurve(s, sketchIntersectionPoints[index])).ToList();
        }

        #region Private methods

        private IList<XYZ> GetPointsFromCurve(Curve curve, IList<XYZ> sketchIntersectionPoint)
        {
            List<XYZ> points = curve.Tessellate().ToList();
            XYZ firstPoint = points.FirstOrDefault();
            XYZ endPoint = points.LastOrDefault();
            // The tessellation endpoints are removed here and put back at the front of the joined
            // list, ahead of the intersection points.
            points.RemoveAt(0);
            points.RemoveAt(points.Count - 1);
            List<XYZ> joinedPoints = new List<XYZ>() { firstPoint, endPoint }
                .Concat(sketchIntersectionPoint)
                .Concat(points).ToList();

            IEnumerable<(XYZ, double)> distances = joinedPoints
                .Select((s, index) => 
                    (s, curve.Project(s).Parameter));
            // Each point is ranked by its projected parameter on the curve; parameters 0.0, 5.0
            // and 2.5 give ranks 0, 2 and 1.
            var pointsWithIndex = distances
                .OrderBy(x => x.Item2)
                .Select((s, index) => 
                    (s.Item1, index))
                .ToDictionary(x => x.Item1, x => x.Item2);
            IList<XYZ> result = _rTreeXyzComparer.InitialiseAndDistinct(joinedPoints);
            // With fewer than two distinct points, the curve yields an empty list rather than a
            // single point.
            if (result.Count < 2) 
                return new List<XYZ>(); 
            // The ranks restore the order along the curve after deduplication.
            return result.OrderBy(x => pointsWithIndex[x]).ToList();
        }

        private IList<IList<XYZ>> SketchIntersectionPoints (ITopoElement topoElement, IList<Curve> curves)
        {
            List<CurveLoop> curveLoops = topoElement
                .GetCurveBorders()
                .Select(GetFlatCurveLoop)
                .Where(IsValidCurveLoop).ToList();
            
            return _toposolidSketchIntersector.GetIntersectionPoints(curveLoops, curves);
        }

        private bool IsValidCurveLoop (CurveLoop curveLoop)
        {
            // Null loops from failed conversions and open loops are dropped, so only closed loops
            // reach the intersector.
            if (curveLoop is not null)
                return curveLoop.IsOpen() == false;
            return false;
        }

        private CurveLoop GetFlatCurveLoop (IList<Curve> curves)
        {
            try
            {
                List<Curve> curvesToTessellate = curves
                    .Select(Tools.GeomUtils.FlatCurve)
                    .Where(x => x != null)
                    .ToList();
                IList<XYZ> points = curvesToTessellate.SelectMany(s => s.Tessellate()).ToList();
                points = _rTreeXyzComparer.InitialiseAndDistinct(points);
                CurveLoop curveLoop = new();
                // Consecutive points are joined and the last wraps to the first, so three points
                // give segments 0-1, 1-2 and 2-0.
                for (int i = 0; i < points.Count; i++)
                {
                    XYZ start = points[i];
                    int nextIndex = i == points.Count - 1 ? 0 : i + 1;
                    curveLoop.Append(Line.CreateBound(start, points[nextIndex]));
                }

                return curveLoop;
            }
            catch 
            {
                // Any exception during conversion yields null, which IsValidCurveLoop then filters
                // out.
                return null;
            }
        }

        #endregion
    }
}

/*
 * Turns each input curve into an ordered point list made of its endpoints, its tessellation points
 * and the points where it crosses the flattened borders of a topo element. Border curves are
 * flattened, tessellated, deduplicated and rejoined into closed line loops. These loops go with
 * the curves to the sketch intersector, whose result is read per curve. Each curve's points are
 * then deduplicated and sorted by their position along the curve.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsFromCurveExtractorNS;

internal class PointsFromCurveExtractor : IPointsFromCurveExtractor
{
    private readonly IToposolidSketchIntersector _toposolidSketchIntersector;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;

    public PointsFromCurveExtractor(IToposolidSketchIntersector toposolidSketchIntersector, IRTreeXYZComparer rTreeXyzComparer)
    {
        _toposolidSketchIntersector = toposolidSketchIntersector;
        _rTreeXyzComparer = rTreeXyzComparer;
    }

    public IList<IList<XYZ>> Extract(ITopoElement topoElement, IList<Curve> curves)
    {
        if (!curves.Any()) return new List<IList<XYZ>>();

        var sketchIntersectionPoints = SketchIntersectionPoints(topoElement, curves);
        // The intersector's result is indexed by curve position, so it must hold one list per
        // input curve, in the same order.
        return curves.Select((s, index) => GetPointsFromCurve(s, sketchIntersectionPoints[index])).ToList();
    }

    private IList<XYZ> GetPointsFromCurve(Curve curve, IList<XYZ> sketchIntersectionPoint)
    {
        var tessellationPoints = curve.Tessellate().ToList();
        var startingPoint = tessellationPoints.FirstOrDefault();
        var endingPoint = tessellationPoints.LastOrDefault();
        // The endpoints leave the interior list and are added at the front, so each appears once;
        // the final order comes from the parameter sort below.
        tessellationPoints.RemoveAt(0);
        tessellationPoints.RemoveAt(tessellationPoints.Count - 1);
        var finalPoints = new List<XYZ> { startingPoint, endingPoint }
            .Concat(sketchIntersectionPoint)
            .Concat(tessellationPoints)
            .ToList();

        // Ranks each point by the parameter of its projection onto the curve; parameters 0, 5, 2
        // give ranks 0, 2, 1.
        var pointsWithIndex = finalPoints.Select((s, index) => (s, curve.Project(s).Parameter)).OrderBy(x => x.Parameter).Select((s, index) => (s.Item1, index)).ToDictionary(x => x.Item1, x => x.index);

        var points = _rTreeXyzComparer.InitialiseAndDistinct(finalPoints);

        // Fewer than two distinct points cannot describe a path along the curve.
        if (points.Count < 2) return new List<XYZ>();

        return points.OrderBy(x=>pointsWithIndex[x]).ToList();
    }

    private IList<IList<XYZ>> SketchIntersectionPoints(ITopoElement topoElement, IList<Curve> curves)
    {
        // Borders that fail to flatten come back as null and are dropped with open loops.
        var sketchesBorderCurveLoop = topoElement.GetCurveBorders()
            .Select(GetFlatCurveLoop)
            .Where(IsValidCurveLoop).ToList();

        return _toposolidSketchIntersector.GetIntersectionPoints(sketchesBorderCurveLoop, curves);
    }

    private bool IsValidCurveLoop(CurveLoop curveLoop)
    {
        if (curveLoop is null) return false;

        return curveLoop.IsOpen() == false;
    }

    private CurveLoop GetFlatCurveLoop(IList<Curve> curves)
    {
        try
        {
            var flatCurves = curves.Select(GeomUtils.FlatCurve).Where(x => x != null)
                .ToList();
            var intersectionPoints = flatCurves.SelectMany(s => s.Tessellate())
                .ToList();
            var extrapolationPoints = _rTreeXyzComparer.InitialiseAndDistinct(intersectionPoints);

            var curveLoop = new CurveLoop();

            var index = 0;
            for (; index < extrapolationPoints.Count; index += 1)
            {
                var startingPoint = extrapolationPoints[index];
                // The last point links back to index 0, closing the loop: points A, B, C give A-B,
                // B-C, C-A.
                var endingPoint = (index == extrapolationPoints.Count - 1) ? 0 : (index + 1);
                curveLoop.Append(Line.CreateBound(startingPoint, extrapolationPoints[endingPoint]));
            }

            return curveLoop;
        }
        catch
        {
            return null;
        }
    }
}

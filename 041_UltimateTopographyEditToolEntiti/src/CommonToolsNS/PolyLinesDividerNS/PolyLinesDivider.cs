/*
 * Turns a set of curves into one ordered list of points. The curves are first grouped into ordered
 * loops. Each curve is divided by the injected points divide calculator, using the given start
 * points, step, extraction type and the tolerance manager's points-per-direction count. The
 * per-curve point lists are joined loop by loop into one flat list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PolyLinesDividerNS;

internal class PolyLinesDivider : IPolyLinesDivider
{
    private readonly IPointsDivideCalculator _pointsDivideCalculator;

    public PolyLinesDivider(IPointsDivideCalculator pointsDivideCalculator)
    {
        _pointsDivideCalculator = pointsDivideCalculator;
    }

    public IList<Autodesk.Revit.DB.XYZ> Get(IList<Curve> curves, IList<XYZ> pointsToStart, double step,
        ToposolidPointsExtractorType pointsCreationType)
    {
        var loops = GeomUtils.OrderCurves2(curves);
        // Points from all loops go into a single list in loop order, with nothing to mark where
        // one loop ends and the next begins.
        return loops.SelectMany(s => GetLoopPoints(s, pointsToStart, step, pointsCreationType)).ToList();
    }

    private IList<Autodesk.Revit.DB.XYZ> GetLoopPoints(IList<Curve> curves, IList<XYZ> pointsToStart, double step,
        ToposolidPointsExtractorType pointsCreationType)
    {
        var originPoints = new List<Autodesk.Revit.DB.XYZ>();

        foreach (var curve in curves)
        {
            var points = GetPoints(curve, pointsToStart, step, pointsCreationType);
            // The first curve that gives any points keeps all of them. If the first curve's list
            // is empty, originPoints stays empty, so the next curve is treated as the first.
            if (originPoints.Count == 0)
            {
                originPoints.AddRange(points);
                continue;
            }
            // For every later curve the first point is dropped. In ordered loops this is the point
            // shared with the end of the previous curve, so it is not repeated.
            originPoints.AddRange(points.ToList().Skip(1));
        }
        return originPoints;
    }

    private IList<Autodesk.Revit.DB.XYZ> GetPoints(Curve curve, IList<XYZ> pointsToStart, double step, ToposolidPointsExtractorType pointsCreationType)
    {
        return _pointsDivideCalculator.Get(curve, pointsToStart, step, pointsCreationType, TolerancesManager. quantityPointsPerDirection);
    }
}

/*
 * Filters candidate points against a set of toposolid points. The comparer is built from the
 * toposolid points, and a candidate is kept only when the comparer finds no point near it within
 * the precision.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.XYZComparerNS;
internal sealed class PointDeduplicator : CurveFilter
{
    private readonly IRTreeXYZComparer _pointComparer;
    private double _precision;
    public PointDeduplicator(IRTreeXYZComparer pointComparer)
    {
        _pointComparer = pointComparer;
    }
    private bool IsReachable(XYZ x)
    {
        return _pointComparer.Nearest(x, _precision) == null;
    }
    public IList<XYZ> Deduplicate(IList<XYZ> toposolidPoints, IList<XYZ> optionXyzs,
        bool isProjectFirstTime = false,
        double precision = 0.00001)
    {
        // Set before the filter runs, so IsReachable uses this call's precision.
        _precision = precision;
        _pointComparer.InitialiseAndDistinct(toposolidPoints, _precision, isProjectFirstTime);
        return optionXyzs.Where(IsReachable).ToList();
    }
}

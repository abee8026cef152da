/*
 * Finds where a set of curves crosses one reference curve and reports each crossing as a
 * normalized parameter along that reference, sorted ascending. MeasureDistances returns an empty
 * list if the profile editor declines the computation or GeomUtils.FlatCurve returns null.
 * Otherwise GetIntersectionXYZByCurve indexes the candidate curves in an R-tree. Only curves whose
 * bounds overlap the bounds of the curve returned by FlatCurve are then intersected with it
 * exactly.
 */
using Autodesk.Revit.DB;
using Microsoft.Practices.Unity;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveIntersectionParameters : IDistanceCalculator
{
    private readonly IRTreeXYZComparer _xYZComparer;
    private readonly ISpatialIndexer _extensions;
    private readonly IProfileEditor _alignmentLineServices;
    public CurveIntersectionParameters(IRTreeXYZComparer xYZComparer,
        ISpatialIndexer extensions,
        IProfileEditor alignmentLineServices)
    {
        _xYZComparer = xYZComparer;
        _extensions = extensions;
        _alignmentLineServices = alignmentLineServices;
    }

    public IList<double> MeasureDistances(IList<Curve> list, Curve curve)
    {
        if (!_alignmentLineServices.CheckIfComputeAlignmentLine())
        {
            return new List<double>();
        }
        Curve flatCurve = GeomUtils.FlatCurve(curve);
        if (flatCurve is null)
        {
            return new List<double>();
        }
        return GetIntersectionXYZByCurve(flatCurve, list);
    }

    private IList<double> GetIntersectionXYZByCurve(Curve flatCurve, IList<Curve> list)
    {
        RTree<Curve> tree = new RTree<Curve>();
        foreach (Curve curve in list)
        {
            Rectangle rectangle = _extensions.CreateBounds(curve, null);
            tree.Add(rectangle, curve);
        }
        Rectangle rec = _extensions.CreateBounds(flatCurve, null);
        // Union yields distinct curves, so a curve reported by both queries is intersected only
        // once.
        var intersections = tree.Intersects(rec).Union(tree.Contains(rec)).ToList();
        List<double> points = new List<double>();
        foreach (Curve curve in intersections)
        {
            IList<XYZ> robustint = CurveIntersectionExtensions.IntersectCurves(flatCurve, curve);
            if (!robustint.Any())
            {
                continue;
            }
            foreach (XYZ interception in robustint)
            {
                // Each point is projected onto the flattened curve to get its raw parameter, which
                // is then normalized. For example, crossings at 2.5 and 7.5 on a 10-unit line
                // become 0.25 and 0.75. Equal parameters found on different curves are all kept.
                double result = flatCurve.Project(interception).Parameter;
                double param = flatCurve.ComputeNormalizedParameter(result);
                points.Add(param);
            }
        }
        return points.OrderBy(a => a).ToList();
    }
}

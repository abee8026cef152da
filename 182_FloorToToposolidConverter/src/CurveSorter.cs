/*
 * Rebuilds a loose set of curves as closed straight-line loops on the XY plane.
 * GeomUtils.OrderCurves2 first groups and orders the curves. Each group is then replaced by lines
 * joining its curves' start points flattened to Z = 0. The groups are joined, in order, into one
 * list.
 */
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.XYZComparerNS;
using FloorToToposolidConverter.Tools;
using System.Collections.Generic;
using System.Linq;

internal sealed class CurveSorter : ICurveSorter
{
    private readonly IRTreeXYZComparer _xyzComparer;

    public CurveSorter(IRTreeXYZComparer xyzComparer)
    {
        _xyzComparer = xyzComparer;
    }

    public IList<Curve> SortCurves(IList<Curve> curves)
    {
        var groups = GroupCurves(curves);
        return FlattenGroups(groups).SelectMany(group => group).ToList();
    }

    private IList<IList<Curve>> FlattenGroups(IList<IList<Curve>> groups)
    {
        return groups.Select(FlattenGroup).ToList();
    }

    private IList<Curve> FlattenGroup(IList<Curve> group)
    {
        // Only each curve's start point is kept, so an arc becomes a single chord to the next
        // curve's start.
        var points = group.SelectMany(curve => new[] { curve.GetEndPoint(0) }).Select(ProjectToXY).ToList();
        return CreateClosedPolyline(points);
    }

    private IList<Curve> CreateClosedPolyline(List<XYZ> points)
    {
        var lines = new List<Curve>();
        for (int index = 0; index < points.Count; index++)
        {
            int nextIndex = index == points.Count - 1 ? 0 : index + 1;
            var line = Line.CreateBound(points[index], points[nextIndex]);
            lines.Add(line);
        }
        return lines;
    }

    private XYZ ProjectToXY(XYZ point)
    {
        return new XYZ(point.X, point.Y, 0d);
    }

    private IList<IList<Curve>> GroupCurves(IList<Curve> curves)
    {
        return GeomUtils.OrderCurves2(curves);
    }
}

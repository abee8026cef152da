/*
 * Passes profile points to writers chosen by kind. The points are grouped by Kind, and each group
 * goes to a new writer: ElementDeleter for DirectShape and SelectedPointRemover for
 * TemporaryGraphic. Any other kind throws ArgumentOutOfRangeException when its group is reached,
 * after the earlier groups have already been written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class GraphicsWriter : ICurveWriter
{
    public GraphicsWriter()
    {
    }

    public void WriteProfilePoints(Document document, IList<IProfilePoint> points)
    {
        foreach (var group in GroupByKind(points))
        {
            GetWriter(group.Key).WriteProfilePoints(document, group.ToList());
        }
    }

    private ICurveWriter GetWriter(GraphicKind kind)
    {
        switch (kind)
        {
            case GraphicKind.DirectShape:
                return new ElementDeleter();
            case GraphicKind.TemporaryGraphic:
                return new SelectedPointRemover();
            default:
                throw new ArgumentOutOfRangeException(StringResolver.Lookup2(-1193607514), kind, null);
        }
    }

    private IList<IGrouping<GraphicKind, IProfilePoint>> GroupByKind(IList<IProfilePoint> points)
    {
        return points.GroupBy(point => point.Kind).ToList();
    }
}

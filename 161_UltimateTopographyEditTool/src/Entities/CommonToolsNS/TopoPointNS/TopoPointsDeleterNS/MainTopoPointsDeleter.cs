/*
 * Groups topo points by their TopoPointType and passes each group to the deleter for that type. An
 * empty list gives no groups, so nothing happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;

internal class MainTopoPointsDeleter : ITopoPointsDeleter
{
    public void Delete(Document document, IList<ITopoPoint> topoPoints)
    {
        var groupedPoints = CollectByGroups(topoPoints);

        foreach (var group in groupedPoints)
        {
            var deleter = GetDeleter(group.Key);
            deleter.Delete(document, group.ToList());
        }
    }

    private ITopoPointsDeleter GetDeleter(TopoPointType topoPointType)
    {
        // A type with no matching deleter throws ArgumentOutOfRangeException.
        return topoPointType switch
        {
            TopoPointType.Direct => new DirectShapeTopoPointsDeleter(),
            TopoPointType.Temporary => new TemporaryGraphicTopoPointsDeleter(),
            _ => throw new ArgumentOutOfRangeException(nameof(topoPointType), topoPointType, null)
        };
    }

    private IList<IGrouping<TopoPointType, ITopoPoint>> CollectByGroups(
        IList<ITopoPoint> topoPoints)
    {
        // For example, three Direct points and two Temporary points form two groups, and each
        // deleter is called once.
        return topoPoints.GroupBy(x => x.TopoPointType).ToList();
    }
}

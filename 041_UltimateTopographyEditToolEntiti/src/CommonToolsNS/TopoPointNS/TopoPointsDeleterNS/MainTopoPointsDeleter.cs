/*
 * Groups the points by TopoPointType and hands each group to the deleter for that type. Direct
 * points go to the DirectShape deleter and Flat points to the temporary-graphics deleter. Any
 * other type throws ArgumentOutOfRangeException.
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
        var topoPointGroups = CollectByGroups(topoPoints);

        foreach (var group in topoPointGroups)
        {
            var deleter = GetDeleter(group.Key);
            // Example: three Direct and two Flat points make two calls, one per group.
            deleter.Delete(document, group.ToList());
        }
    }

    /// <summary>
    /// A fresh deleter is created for each group; the deleters hold no state.
    /// </summary>
    private ITopoPointsDeleter GetDeleter(TopoPointType topoPointType) => topoPointType switch
    {
        TopoPointType.Direct => new DirectShapeTopoPointsDeleter(),
        TopoPointType.Flat => new TemporaryGraphicTopoPointsDeleter(),
        _ => throw new ArgumentOutOfRangeException(nameof(topoPointType), topoPointType, null)
    };

    private IList<IGrouping<TopoPointType, ITopoPoint>> CollectByGroups(IList<ITopoPoint> topoPoints)
    {
        return topoPoints.GroupBy(x => x.TopoPointType).ToList();
    }
}

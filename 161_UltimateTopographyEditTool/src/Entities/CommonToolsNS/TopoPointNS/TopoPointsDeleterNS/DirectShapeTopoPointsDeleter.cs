/*
 * Deletes the DirectShape elements of topo points in one Document.Delete call, first dropping ids
 * that are null, invalid or have no live element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;

internal class DirectShapeTopoPointsDeleter : ITopoPointsDeleter
{
    public void Delete(Document document, IList<ITopoPoint> topoPoints)
    {
        if (!topoPoints.Any()) return;

        var elementIds = topoPoints.Select(x => x.GetMainElemId())
            .Where(x => x != null)
            .Where(x => !x.Equals(ElementId.InvalidElementId))
            .Where(x => IsValidElem(document, x))
            .ToList();
        // If filtering leaves nothing, no transaction is opened.
        if (!elementIds.Any()) return;

        // A modifiable document means the caller already has a transaction open, so it is reused;
        // otherwise this class opens and commits its own.
        if (document.IsModifiable)
            DeleteWithoutTrans(document, elementIds);
        else
            DeleteWithTrans(document, elementIds);
    }

    private void DeleteWithTrans(Document document, List<ElementId> elementIds)
    {
        using var trans = new Transaction(document);
        trans.Start("Удаление точек триангуляции");
        DeleteWithoutTrans(document, elementIds);
        trans.Commit();
    }

    private void DeleteWithoutTrans(Document document, List<ElementId> elementIds)
    {
        document.Delete(elementIds);
    }

    private bool IsValidElem(Document document, ElementId elementId)
    {
        var elem = document.GetElement(elementId);
        if (elem == null) return false;
        return elem.IsValidObject;
    }
}

/*
 * Deletes the DirectShape elements behind a list of topo points in a single Delete call. Ids that
 * are null, InvalidElementId or no longer resolve to a valid element are dropped first. When the
 * document is not modifiable, it opens its own transaction; otherwise it deletes inside the
 * caller's transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;

internal class DirectShapeTopoPointsDeleter : ITopoPointsDeleter
{
    public void Delete(Document document, IList<ITopoPoint> topoPoints)
    {
        if (!topoPoints.Any()) return;

        // The filtering keeps document.Delete from being handed ids of elements that are already
        // gone.
        List<ElementId> elementIds =
            topoPoints
                .Select(x => x.GetMainElemId())
                .Where(x => x != null)
                .Where(x => !x.Equals(ElementId.InvalidElementId))
                .Where(x => IsValidElem(document, x))
                .ToList();

        if (!elementIds.Any()) return;


        // IsModifiable is true when a transaction is already open, and opening a second one there
        // would fail.
        if (!document.IsModifiable)
            DeleteWithTrans(document, elementIds);
        else
            DeleteWithoutTrans(document, elementIds);

    }


    private void DeleteWithTrans(Document document, List<ElementId> elementIds)
    {
        using var t = new Transaction(document);
        t.Start("Delete TopoPoints");
        DeleteWithoutTrans(document, elementIds);
        t.Commit();
    }


    private void DeleteWithoutTrans(Document document, List<ElementId> elementIds)
    {
        document.Delete(elementIds);

    }


    private bool IsValidElem(Document document, ElementId elementId)
    {
        var pointElem = document.GetElement(elementId);
        return pointElem?.IsValidObject ?? false;
    }
}

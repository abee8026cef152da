/*
 * Deletes the model elements that a list of profile points refers to. Ids that are null, invalid,
 * or no longer resolve to a live element are dropped, and the rest go to a single Delete call.
 * That call joins the caller's open transaction when there is one, otherwise it runs in a
 * transaction of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementDeleter : ICurveWriter
{
    public void WriteProfilePoints(Document document, IList<IProfilePoint> points)
    {
        if (!points.Any())
        {
            return;
        }

        // The filters run in order, so IsValidElement only looks up ids that passed the cheaper
        // checks; an id whose element was already deleted drops out here.
        var elementIds = points
            .Select(p => p.ElementId)
            .Where(id => id != null)
            .Where(id => id != ElementId.InvalidElementId)
            .Where(id => IsValidElement(document, id))
            .ToList();

        if (CollectionHelper.IsNullOrEmpty(elementIds))
        {
            return;
        }

        // IsModifiable is true while a transaction is already open, so the delete joins it instead
        // of starting a second one.
        if (document.IsModifiable)
        {
            Delete(document, elementIds);
            return;
        }

        DeleteInTransaction(document, elementIds);
    }

    private void DeleteInTransaction(Document document, List<ElementId> elementIds)
    {
        using (var transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193620923));
            Delete(document, elementIds);
            transaction.Commit();
        }
    }

    private void Delete(Document document, List<ElementId> elementIds)
    {
        document.Delete(elementIds);
    }

    private bool IsValidElement(Document document, ElementId elementId)
    {
        // A missing element gives null, which the null-conditional turns into false.
        return document.GetElement(elementId)?.IsValidObject ?? false;
    }
}

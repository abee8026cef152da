/*
 * Tests whether the elements behind the given adjusters would be deleted, without keeping any
 * change. A failure carrying a delete-elements resolution is posted in a transaction inside a
 * group that is always rolled back. The outcome is read from the transaction status and from
 * whether the elements are still valid after commit.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementDeleteChecker : IPolymeshBuilder
{
    private Document document;

    private Guid GetFailureDefinitionGuid()
    {
        return new Guid(StringResolver.Lookup2(-1193617014));
    }

    public DeleteResult2 BuildPolymesh(Document doc, IList<ElevationAdjuster> adjusters)
    {
        SetDocument(doc);

        using (var transactionGroup = new TransactionGroup(doc))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193622779));

            var result = TryDelete(adjusters);

            // Rolling back the whole group undoes the trial deletion whatever the result.
            transactionGroup.RollBack();

            return result;
        }
    }

    private DeleteResult2 TryDelete(IList<ElevationAdjuster> adjusters)
    {
        List<ElementId> elementIds = adjusters
            .Select(x => x.ElementId)
            .ToList();

        using (var transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193617281));

            var failureMessage = new FailureMessage(new FailureDefinitionId(GetFailureDefinitionGuid()));
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(document, elementIds));

            if (CollectionHelper.IsNullOrEmpty(elementIds))
                failureMessage.SetFailingElements(elementIds);

            document.PostFailure(failureMessage);

            // A commit that ends rolled back is reported as Cancelled, before any element check.
            if (transaction.Commit().Equals(TransactionStatus.RolledBack))
                return DeleteResult2.Cancelled;

            // If every element is still valid the deletion did not happen, and a single missing
            // element is enough for Deleted. An empty list counts as NotDeleted, since All is true
            // on no items.
            return AreAllElementsValid(elementIds) ? DeleteResult2.NotDeleted : DeleteResult2.Deleted;
        }
    }

    private bool AreAllElementsValid(List<ElementId> elementIds)
    {
        return elementIds.All(IsElementValid);
    }

    private void SetDocument(Document doc)
    {
        document = doc;
    }

    private bool IsElementValid(ElementId elementId)
    {
        // An id with no element behind it counts as invalid.
        return document.GetElement(elementId)?.IsValidObject ?? false;
    }
}

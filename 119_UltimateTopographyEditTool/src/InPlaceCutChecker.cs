/*
 * Decides whether a sketch edit may start on an element. It may, unless the element is a
 * HostObject with inserts that aren't void cuts. When such inserts exist, a failure naming them is
 * posted inside a transaction, and Revit processes it when that transaction commits. The enclosing
 * group is then rolled back, so the model is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class InPlaceCutChecker : IInPlaceCutManager
{
    private Guid failureGuid = new Guid(StringResolver.Lookup2(-1193622709));

    public InPlaceCutChecker() { }

    public bool IsEditSketchPossibleToLaunch(Element element)
    {
        // A null or no-longer-valid element doesn't block the edit.
        if (!IsNotNull(element))
        {
            return true;
        }

        IList<ElementId> insertIds = GetOverlappedInsertIds(element);

        if (!insertIds.Any())
        {
            return true;
        }

        TryToEditInsert(element.Document, insertIds);

        return false;
    }

    private bool IsNotNull(Element element) => element?.IsValidObject ?? false;

    private void TryToEditInsert(Document document, IList<ElementId> insertIds)
    {
        using (TransactionGroup group = new TransactionGroup(document))
        {
            group.Start(StringResolver.Lookup2(-1193622724));

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringResolver.Lookup2(-1193622779));

                FailureMessage message = new FailureMessage(new FailureDefinitionId(failureGuid));
                message.SetFailingElements(insertIds);
                document.PostFailure(message);

                transaction.Commit();
            }

            group.RollBack();
        }
    }

    private IList<ElementId> GetOverlappedInsertIds(Element element)
    {
        if (!(element is HostObject host))
        {
            return new List<ElementId>();
        }

        // Only shared embedded inserts are requested; rectangular openings, shadows and embedded
        // walls are left out.
        IList<ElementId> inserts = host.FindInserts(false, false, false, true);

        ICollection<ElementId> cuttingVoids = InstanceVoidCutUtils.GetCuttingVoidInstances(element);

        // Void instances that cut the element are removed, so an element cut only by voids gives
        // an empty list and the edit may start.
        return inserts.Except(cuttingVoids).ToList();
    }
}

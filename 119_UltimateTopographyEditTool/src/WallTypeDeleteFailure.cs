/*
 * Runs a throwaway failure post inside a transaction group that is rolled back afterwards, and
 * reports how the failure was handled. Inside the group, a transaction duplicates the first wall
 * type and posts a failure whose resolution deletes that duplicate. It flags the given elements if
 * there are any, then commits. A rolled-back commit gives Failed, a surviving duplicate gives
 * Cancelled, and a removed duplicate gives Succeeded.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class WallTypeDeleteFailure
{
    public WallTypeDeleteFailure()
    {
    }

    private System.Guid GetFailureGuid()
    {
        return new System.Guid("C204765D-0036-4953-80DA-E5372617F7F9");
    }

    public BuildResult RunDeleteWithRollback(Document doc, IList<ElementId> failingElementIdCollection)
    {
        TransactionGroup trxGroup = new TransactionGroup(doc);
        try
        {
            trxGroup.Start("Temporary: Calling PostFailure is temporary.");
            BuildResult fault2 = this.PostFailureAndCommit(doc, failingElementIdCollection);
            // The group is rolled back even on success, so none of the probe's changes stay in the
            // document; only the result is kept.
            trxGroup.RollBack();
            return fault2;
        }
        finally
        {
            ((System.IDisposable)trxGroup).Dispose();
        }
    }

    private BuildResult PostFailureAndCommit(Document doc, IList<ElementId> failingElementIdCollection)
    {
        Transaction t = new Transaction(doc);
        FailureMessage failureMessage = default(FailureMessage);
        try
        {
            t.Start("Temporary: Calling PostFailure");

            var wt = this.DuplicateWallType(doc);
            // The id is captured before commit, so the survival check still has it if failure
            // handling deletes the element.
            var cloneWtId = wt.Id;

            failureMessage = new FailureMessage(new FailureDefinitionId(this.GetFailureGuid()));
            failureMessage.AddResolution(FailureResolutionType.DeleteElements,
                DeleteElements.Create(doc, wt.Id));
            // An empty list is never passed to SetFailingElements; in that case the failure is
            // posted with no failing elements.
            if (failingElementIdCollection.Any())
            {
                failureMessage.SetFailingElements(failingElementIdCollection);
            }

            doc.PostFailure(failureMessage);

            // Commit runs failure processing, and its outcome decides the result.
            if (System.Linq.Enumerable.Equals(t.Commit(), TransactionStatus.RolledBack))
            {
                return BuildResult.Failed;
            }

            // If the duplicate is still present, the deletion resolution was not applied, and this
            // is reported as Cancelled.
            if (this.ElementExists(doc, cloneWtId))
            {
                return BuildResult.Cancelled;
            }

            return BuildResult.Succeeded;
        }
        finally
        {
            ((System.IDisposable)t).Dispose();
        }
    }

    private bool ElementExists(Document doc, ElementId elementId)
    {
        return doc.GetElement(elementId)?.IsValidObject ?? false;
    }

    public Element DuplicateWallType(Document doc)
    {
        IList<Element> wtCol = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType)).ToElements();

        WallType objWt = (WallType)wtCol.FirstOrDefault();

        var wtNames = wtCol.Select(e => e.Name).ToList();

        string newName = this.GetUniqueName("임시 벽 타입", wtNames);

        Element newWt = objWt.Duplicate(newName);
        return newWt;
    }

    private string GetUniqueName(string name, List<string> names)
    {
        if (!names.All(n => !System.Linq.Enumerable.Equals(n, name)))
        {
            return name;
        }

        return System.Linq.Enumerable.Range(0, int.MaxValue)
                      .Select(i => name + "_" + i)
                      .FirstOrDefault(n => !names.Contains(n));
    }
}

/*
 * Tests whether a document accepts changes. Inside a transaction group, it duplicates the first
 * wall type under an unused name, posts a failure offering to delete that duplicate, marks the
 * given elements as failing, commits, and returns whether the status is Committed. The group is
 * then rolled back so the duplicate does not remain. The public method stores the document in a
 * field before the helpers read it.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class UniqueWallTypeCreator : IElementChecker
{
    private Document context;
    private Guid guid = new Guid(StringResolver.Lookup2(-1193617192));

    public bool IsRevitReadOnly(Document doc, IList<ElementId> elements)
    {
        this.SetContext(doc);

        using (TransactionGroup tg = new TransactionGroup(this.context))
        {
            tg.Start("Check for Read Only");
            var result = this.RevitReadOnly(elements);
            // The rollback runs whatever the inner result, undoing the trial changes.
            tg.RollBack();

            return result;
        }
    }
    private bool RevitReadOnly(IList<ElementId> elements)
    {
        using (Transaction t = new Transaction(this.context))
        {
            t.Start("Check for Read Only");

            var groupFailMessage = new FailureMessage(new FailureDefinitionId(this.guid));
            var wallType = this.WallType(this.context);
            groupFailMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(this.context, wallType.Id));
            // An empty element list skips SetFailingElements.
            if (elements.Any())
                groupFailMessage.SetFailingElements(elements);

            this.context.PostFailure(groupFailMessage);
            t.Commit();

            return t.GetStatus().Equals(TransactionStatus.Committed);
        }
    }

    private Element WallType(Document doc)
    {
        IList<Element> walls = new FilteredElementCollector(doc)
            .OfClass(typeof(WallType))
            .ToElements();

        // The document needs at least one wall type; with none, firstType is null.
        WallType firstType = (WallType)walls.FirstOrDefault();
        List<string> wallNames = walls.Select(x => x.Name).ToList();

        string name = GetName("ReadOnlyCheck", wallNames);
        return firstType.Duplicate(name);
    }

    private string GetName(string v, List<string> wallNames)
    {
        if (wallNames.All(w => w != v))
            return v;

        // Appends 0, 1, 2 and so on; e.g. with ReadOnlyCheck and ReadOnlyCheck0 taken,
        // ReadOnlyCheck1 is returned.
        return Enumerable.Range(0, int.MaxValue).Select(i => v + i).FirstOrDefault(n => !wallNames.Contains(n));
    }

    private void SetContext(Document doc)
    {
        this.context = doc;
    }
}

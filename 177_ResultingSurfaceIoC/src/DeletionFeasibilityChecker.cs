/*
 * Checks whether Revit would accept deleting a set of elements by running the removal as a trial
 * and then undoing it. TryRemove opens a transaction group. Inside it, one transaction duplicates
 * the first wall type, posts the registered failure on the failing elements with a DeleteElements
 * resolution for that duplicate, and commits. The group is then rolled back, and only whether the
 * commit succeeded is returned. Clear must have registered the failure definition before any
 * message is posted under the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class DeletionFeasibilityChecker : IElementRemoval
{
    /// <summary>
    /// Id shared by Clear, which registers the definition, and Suppress, which posts messages under
    /// it, so both always refer to one definition.
    /// </summary>
    private Guid FailureDefinitionId = new Guid(ResourceStrings.bct(81272250));


    /// <summary>
    /// Registers the failure that the trial deletion posts, with its delete resolution; the start calls it once.
    /// </summary>
    public void Clear()
    {
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(FailureDefinitionId), FailureSeverity.Error, ResourceStrings.bct(81270182))
            .AddResolutionType(FailureResolutionType.DeleteElements, ResourceStrings.bct(81270182), typeof(DeleteElements));
    }

    public bool TryRemove(Document doc, IList<ElementId> failingElementIds)
    {
        return Suppress_Dummy(doc, failingElementIds);
    }

    private bool Suppress_Dummy(Document doc, IList<ElementId> failingElementIds)
    {
        using (TransactionGroup tg = new TransactionGroup(doc))
        {
            tg.Start(ResourceStrings.bct(81270182));
            bool result = Suppress(doc, failingElementIds);
            // The group is rolled back even after a successful commit, so the duplicated wall type
            // and any deletion are undone; the result was read before this.
            tg.RollBack();
            return result;
        }
    }

    private bool AskForSuppress()
    {
        TaskDialog dlg = new TaskDialog(ResourceStrings.bct(81272303))
        {
            MainInstruction = ResourceStrings.bct(81272317),
            MainContent = ResourceStrings.bct(81272256),
            CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
        };

        return dlg.Show().Equals(TaskDialogResult.Yes);
    }

    private bool Suppress(Document doc, IList<ElementId> failingElementIds)
    {
        using (var t = new Transaction(doc))
        {
            try
            {
                t.Start(ResourceStrings.bct(81270182));
                Element min = GetMinimumWallType(doc);
                var failMessage = new FailureMessage(new FailureDefinitionId(FailureDefinitionId));
                // The resolution targets the wall type duplicated just above, which is an element
                // created inside this same transaction.
                failMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, min.Id));

                if (failingElementIds.Any())
                    failMessage.SetFailingElements(failingElementIds);

                doc.PostFailure(failMessage);
                t.Commit();

                // Commit can end in a status other than Committed when failure processing does not
                // accept it; that maps to false, as does any exception caught below.
                return t.GetStatus().Equals(TransactionStatus.Committed);
            }
            catch
            {
                return false;
            }
        }
    }

    private Element GetMinimumWallType(Document document)
    {
        IList<Element> list = new FilteredElementCollector(document).OfClass(typeof(WallType)).ToElements();
        // If the document has no wall types this is null, Duplicate then throws, and Suppress
        // turns that into false.
        WallType wallType = (WallType) list.FirstOrDefault();
        List<string> existingNames = list.Select(x => x.Name).ToList();
        string newName = CreateNameForElement(ResourceStrings.bct(81271852), existingNames);

        return wallType.Duplicate(newName);
    }

    private string CreateNameForElement(string name, List<string> existingNames)
    {
        string nameTemplate = name;
        return !existingNames.All(x => x != nameTemplate) ? nameTemplate : Enumerable.Range(0, int.MaxValue).Select(i => nameTemplate = $@"{name} ({i})").FirstOrDefault(str => existingNames.All(x => x != str));
    }
}

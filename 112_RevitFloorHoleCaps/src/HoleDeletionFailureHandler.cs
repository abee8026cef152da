/*
 * Checks which hole profiles can become floors by creating one shape per hole inside a transaction
 * group and rolling the group back once the test returns. Initialise registers a warning
 * definition under _id with a delete-elements resolution, and Test posts a failure against that
 * id, so Initialise must run first. Test creates the shapes through the document activator, posts
 * the failure listing them and commits. During that commit the failure may delete some shapes or
 * roll the transaction back. The shapes that survive are then matched back to their holes by
 * position.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal class HoleDeletionFailureHandler : IStartupHandler
{
    /// <summary>
    /// Shared by Initialise and Test, so the posted message matches the registered definition.
    /// </summary>
    private readonly Guid _id = new Guid("{33725c6d-2bb9-4bdd-a233-58af5c95ded5}");

    private string _failureName = "Invalid floors";

    private string _deleteFloorText = "Delete this invalid floor";

    public void Initialise()
    {
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_id), FailureSeverity.Warning, _failureName)
                .AddResolutionType(FailureResolutionType.DeleteElements, _deleteFloorText, typeof(DeleteElements));
    }

    public (SplitResult, IList<IHoleProfile>) CanCreateFloors(Document doc, IList<IHoleProfile> holes)
    {
        return CanCreateFloors_(doc, holes);
    }

    private (SplitResult, IList<IHoleProfile>) CanCreateFloors(IList<IHoleProfile> holes)
    {
        TaskDialog taskDialog = new TaskDialog("Invalid profiles")
        {
            MainContent = "Some holes have been disallowed because of their size (too small) which will probably result in an invisible hole. Would you like to continue by removing those disallowed holes from the sketch?"
        };

        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, _deleteFloorText);
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, "Cancel this operation");

        TaskDialogResult taskDialogResult = taskDialog.Show();

        if (taskDialogResult.Equals(TaskDialogResult.CommandLink1)) return (SplitResult.Delete, new List<IHoleProfile>());
        if (taskDialogResult.Equals(TaskDialogResult.CommandLink2)) return (SplitResult.Delete, holes);

        return (SplitResult.Cancel, new List<IHoleProfile>());
    }

    private (SplitResult, IList<IHoleProfile>) CanCreateFloors_(Document doc, IList<IHoleProfile> holes)
    {
        // The group lets the trial shapes be discarded as a whole after Test, whatever the commit
        // kept.
        TransactionGroup transactionGroup = new TransactionGroup(doc);
        try
        {
            transactionGroup.Start("IntegrityTestDeleteInvalidHole");
            (SplitResult, IList<IHoleProfile>) result = Test(doc, holes);
            transactionGroup.RollBack();

            return result;
        }
        finally
        {
            transactionGroup.Dispose();
        }
    }

    private (SplitResult, IList<IHoleProfile>) Test(Document doc, IList<IHoleProfile> holes)
    {
        Transaction transaction = new Transaction(doc);
        try
        {
            transaction.Start("IntegrityTestDeleteInvalidHoleTransaction");

            // Returns one element per hole, in hole order, which the index mapping below relies
            // on.
            IList<Element> allFloors = GetAllFloors(doc, holes);

            FailureMessage postableFailureMessage = new FailureMessage(new FailureDefinitionId(_id));
            List<ElementId> elements = allFloors.Select(fl => fl.Id).ToList();
            // The resolution lists every created shape, so choosing it during commit deletes them.
            postableFailureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elements));
            // Failing elements are set only when HasItems passes for the id list.
            if (CollectionChecks.HasItems(elements)) postableFailureMessage.SetFailingElements(elements);

            doc.PostFailure(postableFailureMessage);

            // The posted failure is handled during this commit, and that may delete shapes or roll
            // back.
            transaction.Commit();

            // A rolled-back commit, such as one where the failure was not resolved, gives Cancel
            // and no holes.
            if (transaction.GetStatus().Equals(TransactionStatus.RolledBack)) return (SplitResult.Cancel, new List<IHoleProfile>());

            // Keeps the holes whose shape still exists. For example, with three holes where shape
            // 1 was deleted, the indices become 0, -1, 2, the filter leaves 0 and 2, and the
            // result is holes[0] and holes[2].
            List<IHoleProfile> res = allFloors
                .Select((floor, index) => IsDrawn(floor) ? index : -1)
                .Where(index => index >= 0)
                .ToList()
                .Select(index => holes[index])
                .ToList();

            return (SplitResult.Delete, res);
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// A null element, or one whose object is no longer valid after deletion, counts as not drawn.
    /// </summary>
    private bool IsDrawn(Element element)
    {
        return element != null && element.IsValidObject;
    }

    private IList<Element> GetAllFloors(Document doc, IList<IHoleProfile> holes)
    {
        IDocumentActivator activator = IoCContainer.ResolveMain<IDocumentActivator>();
        List<Element> allFloors = new List<Element>();
        foreach (IHoleProfile hole in holes)
        {
            // Each shape gets the hole's openings plus its outer profile as one flat curve list.
            List<Curve> curves = hole.Openings
                .Append(hole.Profile)
                .SelectMany(curveArray => curveArray.Cast<Curve>())
                .ToList();
            ElementId id = activator.CreateShape(curves.Cast<GeometryObject>().ToList());
            allFloors.Add(doc.GetElement(id));
        }
        return allFloors;
    }
}

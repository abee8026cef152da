/*
 * Checks whether an error can be posted against the given elements and committed, without leaving
 * any change behind. CanApply runs one transaction inside a transaction group that is always
 * rolled back. Inside it, the probe duplicates the first wall type under an unused name, posts an
 * error whose delete resolution targets that duplicate, and reports whether the commit still ends
 * as Committed. Reset must register the failure definition under the same Guid before any probe
 * posts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ElementDeletionProbe : IApplyGate
{
    /// <summary>
    /// Reset and ProbeInTransaction share this Guid, so the posted message refers to the definition
    /// that Reset registered.
    /// </summary>
    private Guid _failureGuid = new Guid(ResourceStrings.GetString(81271818));

    public ElementDeletionProbe()
    {
    }

    /// <summary>
    /// Registers the failure that the probe posts, with its delete resolution; the start calls it once.
    /// </summary>
    public void Reset()
    {
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_failureGuid), FailureSeverity.Error, ResourceStrings.GetString(81270182))
            .AddResolutionType(FailureResolutionType.DeleteElements, ResourceStrings.GetString(81270182), typeof(DeleteElements));
    }

    public bool CanApply(Document doc, IList<ElementId> failingIds)
    {
        return this.ProbeInGroup(doc, failingIds);
    }

    private bool ProbeInGroup(Document doc, IList<ElementId> failingIds)
    {
        using (TransactionGroup group = new TransactionGroup(doc))
        {
            group.Start(ResourceStrings.GetString(81270182));
            bool result = this.ProbeInTransaction(doc, failingIds);
            // Rolling back the group also undoes the committed inner transaction, so the
            // duplicated wall type never stays in the document.
            group.RollBack();
            return result;
        }
    }

    private bool ProbeInTransaction(Document doc, IList<ElementId> failingIds)
    {
        using (Transaction transaction = new Transaction(doc))
        {
            try
            {
                transaction.Start(ResourceStrings.GetString(81270182));
                Element wallType = this.DuplicateWallType(doc);
                FailureMessage message = new FailureMessage(new FailureDefinitionId(_failureGuid));
                message.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, wallType.Id));
                // An empty list is skipped, which leaves the message with no failing elements.
                if (failingIds.Any())
                {
                    message.SetFailingElements(failingIds);
                }
                doc.PostFailure(message);
                transaction.Commit();
                // Commit processes the posted error, and only a final status of Committed counts
                // as success.
                return transaction.GetStatus() == TransactionStatus.Committed;
            }
            catch
            {
                // Any exception gives false, including the one raised when the document has no
                // wall type and firstType is null.
                return false;
            }
        }
    }

    private Element DuplicateWallType(Document doc)
    {
        IList<Element> wallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
        WallType firstType = wallTypes.FirstOrDefault() as WallType;
        List<string> existingNames = wallTypes.Select(element => element.Name).ToList();
        string name = this.GetUniqueName(ResourceStrings.GetString(81271852), existingNames);
        return firstType.Duplicate(name);
    }

    private string GetUniqueName(string baseName, List<string> existingNames)
    {
        // A free base name is used as is; otherwise digits from 0 upward are appended, so with
        // existing names A and A0 the result is A1.
        if (existingNames.All(name => name != baseName))
        {
            return baseName;
        }
        return Enumerable.Range(0, int.MaxValue)
            .Select(index => baseName + index)
            .FirstOrDefault(name => !existingNames.Contains(name));
    }
}

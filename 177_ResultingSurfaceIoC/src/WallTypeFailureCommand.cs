/*
 * Posts a registered error failure inside a transaction group that is then rolled back. Cleanup()
 * registers the failure definition under a fixed GUID. Cleanup(document) starts the group and
 * opens a transaction. In that transaction it duplicates the first wall type under an unused name,
 * deletes the copy, posts the failure and commits. The group rollback then undoes the whole edit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class WallTypeFailureCommand : ICleanup
{
    private Guid failureDefinitionGuid = new(ResourceStrings.bct(81271980));

    public void Cleanup(Document document) => RunInRolledBackGroup(document);

    /// <summary>
    /// Registers the failure that Cleanup(document) posts; the start calls it once, as WallTypeFailureChecker.Initialize.
    /// </summary>
    public void Cleanup()
    {
        // This must run before any Cleanup(document) call, because the posted message refers to
        // this same GUID.
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(failureDefinitionGuid), FailureSeverity.Error, ResourceStrings.bct(81270182));
    }

    private void RunInRolledBackGroup(Document document)
    {
        var group = new TransactionGroup(document);
        try
        {
            group.Start(ResourceStrings.bct(81270182));

            DisableForcedModalHandling(group);

            PostFailureInTransaction(document);

            // Rolling back the group discards the transaction committed inside it, so the document
            // ends as it started.
            group.RollBack();
        }
        finally
        {
            group.Dispose();
        }
    }

    private void DisableForcedModalHandling(TransactionGroup group) => group.IsFailureHandlingForcedModal = false;

    private void PostFailureInTransaction(Document document)
    {
        var transaction = new Transaction(document);
        try
        {
            DisableForcedModalHandling(transaction);
            transaction.Start(ResourceStrings.bct(81270182));
            var duplicate = DuplicateWallType(document);

            document.Delete(duplicate.Id);

            FailureMessage message = new(new FailureDefinitionId(failureDefinitionGuid));
            document.PostFailure(message);
            // Commit runs failure processing for the posted Error, with forced modal handling
            // turned off on this transaction.
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private void DisableForcedModalHandling(Transaction transaction)
    {
        var options = transaction.GetFailureHandlingOptions();

        options.SetForcedModalHandling(false);

        transaction.SetFailureHandlingOptions(options);
    }

    private Element DuplicateWallType(Document document)
    {
        var elements = new FilteredElementCollector(document).OfClass(typeof(WallType)).ToElements();

        var wallType = elements.FirstOrDefault() as WallType;

        var names = elements.Select(j => j.Name).ToList();

        var name = GetUniqueName(ResourceStrings.bct(81271852), names);

        return wallType.Duplicate(name);
    }

    private string GetUniqueName(string baseName,
        List<string> existingNames)
    {
        // A free base name is used as is. Otherwise it serves as a format string: each index,
        // starting at 0, fills any {0} placeholder, and the first candidate not already taken is
        // returned.
        if (existingNames.All(n => n != baseName))
            return baseName;

        return Enumerable.Range(0, int.MaxValue)
            .Select(i => String.Format(CultureInfo.CurrentCulture, baseName, i))
            .FirstOrDefault(candidate => existingNames.All(n => (n != candidate)));
    }
}

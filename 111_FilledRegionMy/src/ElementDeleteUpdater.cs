/*
 * Reacts to element deletions in a Revit document. After each triggering change it finds filled
 * regions that carry the identity schema but whose stored host links no longer resolve to any
 * element. It then either deletes those regions or strips their identity data. The choice comes
 * from a warning dialog, unless the user earlier ticked its verification box, in which case the
 * remembered answer is reused for the life of this updater instance. Runs are skipped while a sync
 * is in progress or the document is disabled, and any exception ends the run silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

class ElementDeleteUpdater : IUpdater
{
    private readonly UpdaterId m_updaterId;
    private Document m_doc;
    /// <summary>
    /// Null until the user ticks the verification box; from then on it holds that Yes/No answer and
    /// suppresses further dialogs.
    /// </summary>
    private bool? m_repeatResult;

    public ElementDeleteUpdater(AddInId id)
    {
        m_updaterId = new UpdaterId(id, new Guid(Data.ElemDeleteUpdaterGuid));
    }

    public void Execute(UpdaterData data)
    {
        try
        {
            if (SyncState.IsSynchronizing)
                return;
            if (DocumentGuard.IsDocumentDisabled(data.GetDocument()))
                return;

            m_doc = data.GetDocument();

            // Cheap exit so the document-wide region scan below only runs when this change really
            // removed elements.
            if (!data.GetDeletedElementIds().Any())
                return;

            // Only regions whose linked host no longer resolves, that is whose host was deleted,
            // are collected.
            var deleted = GetDeleted();

            if (!deleted.Any())
                return;
            // Example: the user once answered No with the box ticked, so m_repeatResult is false
            // and later runs reset identities without asking.
            var delete = m_repeatResult ?? AskForDelete();

            if (delete)
                m_doc.Delete(deleted.Select(x => x.Id).ToList());
            else
                IdentityStorage.DeleteIdentities(deleted);
        }
        catch { }
    }

    private List<Element> GetDeleted()
    {
        // The extensible-storage filter narrows the collector to regions holding an identity
        // entity before the slower LINQ check reads each one's hosted elements.
        List<Element> list = new FilteredElementCollector(m_doc)
            .OfClass(typeof(FilledRegion))
            .WherePasses(new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid)))
            .Where(x => x is FilledRegion && !IdentityStorage.GetHostedElements(x).Any())
            .ToList();
        return list;
    }

    private bool AskForDelete()
    {
        // Cancellation is disabled, so only Yes or No can come back, and No is the default button,
        // so pressing Enter keeps the regions.
        var dialog = new TaskDialog(Localizer.Translate("FilledRegion"))
        {
            MainContent = Localizer.Translate("DelFilledRegion") ,
            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
            CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
            DefaultButton = TaskDialogResult.No,
            AllowCancellation = false,
            VerificationText = Localizer.Translate("DontAsk"),
            TitleAutoPrefix = false,
        };
        var anwser = dialog.Show();

        var repeatRequest = dialog.WasVerificationChecked();

        var delete = anwser == TaskDialogResult.Yes;

        // The answer is remembered only when the box was ticked; otherwise the next qualifying
        // deletion asks again.
        if (repeatRequest)
            m_repeatResult = delete;

        return delete;
    }

    public UpdaterId GetUpdaterId()
    {
        return m_updaterId;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.FloorsRoofsStructuralWalls; 
    }

    public string GetUpdaterName()
    {
        return "LANNORIO Filled Regions Delete Updater";
    }

    public string GetAdditionalInformation()
    {
        return "Deletes or resets the graphics style of filled region if an element is deleted.";
    }
}

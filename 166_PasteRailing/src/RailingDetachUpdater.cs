/*
 * Registers an updater that fires on any change to railings carrying the add-in's identity
 * storage. If one of their tags has an invalid host in the railing journal, it asks the user
 * whether to go on. Execute first stores the document and reads one tag per changed element, then
 * returns early when no tag qualifies. On confirmation, the journal entries for all tags are
 * deleted and the identity storage is removed from the changed elements; on refusal,
 * DetachRailingMessage.Throw receives the document. Execute does nothing while synchronisation is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing;
using PasteRailing.Messages;
using PasteRailing.Storages;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.ViewModels;
using Guid = System.Guid;
using System.Windows;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

// Attention! ElementUpdater to attach event of element deletion is used for Revit API 2020 (and higher).
/// <summary>
///     Updater of elements deletion.
/// </summary>
internal sealed class RailingDetachUpdater : IUpdater
{
    private readonly UpdaterId iShowWarningAboutDeletionUpdater;
    /// <summary>
    /// Set at the start of Execute, before the tags are checked; ItIsRevivableTag reads it, so it
    /// only has meaning during an Execute call.
    /// </summary>
    private Document document;
    
    public RailingDetachUpdater(AddInId addInId)
    {
        iShowWarningAboutDeletionUpdater = new UpdaterId(addInId, new Guid(Strings.Element_Updater_ElementDeletion_2020_id));
    }

    ElementFilter GetFilter()
    {
        return new LogicalAndFilter(
            new ElementClassFilter(typeof(Railing)), 
            new ExtensibleStorageFilter(new Guid(RailingIdentityStorageV2.Guid)));
    }

    ChangeType GetChangeType()
    {
        // Warning! It does not work with Element.GetChangeTypeElementDeletion().
        return Element.GetChangeTypeAny();
    }

    /// <summary>
    ///     Executes updater.
    /// </summary>
    public void Execute(UpdaterData data)
    {
        if (SynchronisationManager.IsSynchronisationActive) return;

        document = data.GetDocument();
        var idsOfDeletedRailings = data.GetModifiedElementIds();
        // GetElement maps each id to its element and TagOfRailing reads that element's tag; ToList
        // keeps one tag per modified id, in id order.
        var pasteRailingTags = idsOfDeletedRailings
            .Select(document.GetElement)
            .Select(RailingIdentityModel.TagOfRailing).ToList();

        // A tag qualifies when the journal reports its host invalid for this document; a single
        // such tag is enough to show the message.
        var doesDataflowContainsRailings = pasteRailingTags.Any(ItIsRevivableTag);

        if (!doesDataflowContainsRailings) return;

        bool shouldWeContinue = DetachRailingMessage.ShowDeleteMessage();

        if (shouldWeContinue)
        {
            // All collected tags are passed, not only those whose host is invalid.
            RailingJournalV2.Delete(document, pasteRailingTags);
            RailingIdentityStorageV2.Remove(idsOfDeletedRailings.Select(document.GetElement).ToList());
            
            // Trying to delete PasteRailing environment(s).
            RailingIdentityStorageV2.Remove(data.GetModifiedElementIds().Select(document.GetElement).ToList());
        }
        else
        {
            DetachRailingMessage.Throw(document);
        }
    }

    public static void RegisterUpdater(UIControlledApplication uiControlledApplication)
    {
        var updater = new RailingDetachUpdater(uiControlledApplication.ActiveAddInId);
        UpdaterRegistry.RegisterUpdater(updater, true);
        // Registered as optional and triggered by the combined class and storage filter with any
        // change type.
        UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), updater.GetFilter(), updater.GetChangeType());
    }

    public static void UnregisterUpdater(UIControlledApplication application)
    {
        var updater = new RailingDetachUpdater(application.ActiveAddInId);
        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() => this.iShowWarningAboutDeletionUpdater;

    public ChangePriority GetChangePriority() => ChangePriority.Structure;

    public string GetUpdaterName() => Strings.updater_to_detach_railing_from_host_with_warning;

    public string GetAdditionalInformation() => string.Empty;
    
    private bool ItIsRevivableTag(string tag) => !RailingJournalV2.IsRailingHostValid(document, tag); 
}

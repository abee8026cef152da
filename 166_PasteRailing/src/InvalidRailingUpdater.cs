/*
 * Registers an updater that fires when a railing carrying the add-in's identity storage is
 * deleted, and then has the railing journal delete invalid railings in that document.
 * RegisterUpdater builds the updater from the add-in id, registers it and adds the deletion
 * trigger. UnregisterUpdater rebuilds an updater only to obtain its id. Execute does nothing while
 * synchronisation is active.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing;
using PasteRailing.SynchronisationManagerNS;
using PasteRailing.ViewModels;
using PasteRailing.Storages;
using PasteRailing.Messages;
using Guid = System.Guid;
using System.Windows;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

/// <summary>
///     Updater of elements deletion for versions up to 2020.
/// </summary>
internal sealed class InvalidRailingUpdater : IUpdater
{
    private readonly UpdaterId iUpdaterId;
    
    public InvalidRailingUpdater(AddInId addInId)
    {
        iUpdaterId = new UpdaterId(addInId, new Guid(Strings.Element_Updater_ElementDeletion_id));
    }

    ElementFilter GetFilter()
    {
        // Both filters must match: the element must be a Railing and must carry the identity
        // storage schema.
        return new LogicalAndFilter( 
            new ElementClassFilter(typeof(Railing)),
            new ExtensibleStorageFilter(new Guid(RailingIdentityStorageV2.Guid)) );
    }

    ChangeType GetChangeType()
    {
        return Element.GetChangeTypeElementDeletion();
    }

    /// <summary>
    ///     Executes updater.
    /// </summary>
    public void Execute(UpdaterData data)
    {
        if (SynchronisationManager.IsSynchronisationActive) return;

        RailingJournalV2.DeleteInvalidRailings(data.GetDocument());
    }

    public static void RegisterUpdater(UIControlledApplication application)
    {
        var updater = new InvalidRailingUpdater(application.ActiveAddInId);
        // The true flag registers the updater as optional, so documents opened without this add-in
        // do not require it.
        UpdaterRegistry.RegisterUpdater(updater, true);
        UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), updater.GetFilter(), updater.GetChangeType());
    }

    public static void UnregisterUpdater(UIControlledApplication application)
    {
        // A fresh instance yields the same UpdaterId, because the id depends only on the add-in id
        // and a fixed guid string.
        var updater = new InvalidRailingUpdater(application.ActiveAddInId);
        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
    }

    public UpdaterId GetUpdaterId() => this.iUpdaterId;

    public ChangePriority GetChangePriority() => ChangePriority.Structure;

    public string GetUpdaterName() => Strings.updater_to_detach_railing_from_host;

    public string GetAdditionalInformation() => string.Empty;
}

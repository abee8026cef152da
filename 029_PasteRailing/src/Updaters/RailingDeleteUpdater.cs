/*
 * Registers a Revit dynamic updater fired when railings carrying the identity schema are deleted.
 * Unless synchronisation is active, Execute calls the journal's DeleteInvalidRailings on the whole
 * document. Initialise adds the registration and trigger; Unregister rebuilds an instance to
 * recover the fixed id and remove it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using PasteRailing.Storages;

using PasteRailing.SynchronisationManagerNS;

namespace PasteRailing.Updaters;

internal class RailingDeleteUpdater : IUpdater
{
    #region Fields

    private readonly UpdaterId _updaterId;

    const string Guid = "C73EFDF8-58D0-48B6-B09A-4DDE37F620A7";

    #endregion

    private ElementFilter Filter =>
        new LogicalAndFilter(
            new ElementClassFilter(typeof(Railing)),
            new ExtensibleStorageFilter(new System.Guid(RailingIdentityStorageV2.Guid)));

    /// <summary>
    /// Same filter as the host-change updater, but only element deletion fires it.
    /// </summary>
    private ChangeType ChangeType => Element.GetChangeTypeElementDeletion();


    public RailingDeleteUpdater(AddInId appAddInId)
    {
        this._updaterId = new UpdaterId(appAddInId, new System.Guid(Guid));
    }

    public void Execute(UpdaterData data)
    {
        if (SynchronisationManager.IsSynchronisationActive) return;

        // The deleted ids in data are not used; only the document reaches the journal.
        RailingJournalV2.DeleteInvalidRailings(data.GetDocument());
    }

    #region SettingUp

    public static void Initialise(UIControlledApplication uiapplication)
    {
        var change = new RailingDeleteUpdater(uiapplication.ActiveAddInId);
        // This GUID differs from the host-change updater's, so both can register under one add-in
        // id.
        UpdaterRegistry.RegisterUpdater(change, true);
        UpdaterRegistry.AddTrigger(change.GetUpdaterId(), change.Filter, change.ChangeType);
    }

    public static void Unregister(UIControlledApplication uiapplication)
    {
        var change = new RailingDeleteUpdater(uiapplication.ActiveAddInId);
        UpdaterRegistry.UnregisterUpdater(change.GetUpdaterId());
    }

    #endregion

    #region Updater Methods

    public UpdaterId GetUpdaterId() => _updaterId;

    public ChangePriority GetChangePriority() => ChangePriority.Annotations;

    public string GetUpdaterName() => "DeleteUpdater";

    public string GetAdditionalInformation() => string.Empty;

    #endregion
}

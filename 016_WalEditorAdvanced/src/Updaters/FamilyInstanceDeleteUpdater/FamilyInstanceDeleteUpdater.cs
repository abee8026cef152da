using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.IoC;

namespace WalEditorAdvanced.Updaters.FamilyInstanceDeleteUpdater;

/// <summary>
///     An IUpdater to be triggered whenever a family instance is deleted.
/// </summary>
internal class FamilyInstanceDeleteUpdater : IUpdater
{
    private readonly UpdaterId _updaterId;
    /// <summary>
    /// Set while the document syncs with central, and passed to the validator so it can decide
    /// whether to skip cleanup during a sync.
    /// </summary>
    private bool _isSyncing = false;

    public FamilyInstanceDeleteUpdater(UIControlledApplication app)
    {
        _updaterId = new UpdaterId(app.ActiveAddInId, new Guid(GUID.FamilyInstanceDeleteUpdaterGUID));

        // Subscribes to the application-wide sync events; the flag is shared by every document.
        app.ControlledApplication.DocumentSynchronizingWithCentral += SyncSetter;

        app.ControlledApplication.DocumentSynchronizedWithCentral += SyncResetter;
    }

    /// <summary>
    ///     Starts the cleanup of family instances no longer referenced by any EWS Wall element.
    /// </summary>
    /// <param name="data">Data about the change made from Revit (e.g. that one was deleted).</param>
    public void Execute(UpdaterData data)
    {
        if (!IoCContainer.UpdaterDeleteDataValidator.isValidData(data, _isSyncing)) return;
            // The cleanup runs later through an external event, because it cannot be done inside
            // the updater's own transaction.
            WasteFamilyCleaner.Run(new UIApplication(data.GetDocument().Application));
    }
    /// <summary>
    ///     Returns the id of this updater.
    /// </summary>
    /// <returns>The updater id.</returns>
    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }
    /// <summary>
    ///     Lets the user know when this updater will run.
    /// </summary>
    /// <returns>The change priority for this service.</returns>
    public ChangePriority GetChangePriority()
    {
        // Sets the updater's priority among Revit's updaters.
        return ChangePriority.FloorsRoofsStructuralWalls;
    }
    /// <summary>
    ///     Lets the user know the name of the updater.
    /// </summary>
    /// <returns>The name of the updater.</returns>
    public string GetUpdaterName()
    {
        return "EWS Wall Instance Purge Updater";
    }

    /// <summary>
    ///     Lets the user know why this updater exists.
    /// </summary>
    /// <returns>A description of why this updater was created.</returns>
    public string GetAdditionalInformation()
    {
        return "Updater that triggers deletion of the associated deleted Instances for EWS Walls.";
    }
    private void SyncSetter(object o, Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs e)
    {
        _isSyncing = true;
    }
    private void SyncResetter(object o, Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs e)
    {
        _isSyncing = false;
    }

}

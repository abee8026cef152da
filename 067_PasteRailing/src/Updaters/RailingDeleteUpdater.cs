/*
 * Revit dynamic updater that fires when a railing carrying the identity storage schema is deleted.
 * Unless synchronisation is active, it asks the railing journal to remove entries for railings no
 * longer valid in the document. Initialise registers the updater once and adds its deletion
 * trigger; Unregister removes it by the same id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.Storages;
using PasteRailing.SynchronisationManagerNS;
using System;

namespace PasteRailing.Updaters
{
    class RailingDeleteUpdater : IUpdater
    {
        private const string Guid = "C73EFDF8-58D0-48B6-B09A-4DDE37F620A7";
        private readonly UpdaterId _updaterId;
        /// <summary>
        /// Same filter as the host-change updater: railings that hold an identity storage entity.
        /// </summary>
        private ElementFilter Filter => new LogicalAndFilter(new ElementClassFilter(typeof(Railing)),
                                                new ExtensibleStorageFilter(new System.Guid(RailingIdentityStorageV2.Guid)));

        /// <summary>
        /// Fires only when a matching element is deleted, not on modification.
        /// </summary>
        private ChangeType ChangeType => Element.GetChangeTypeElementDeletion();

        public RailingDeleteUpdater(AddInId appAddInId) => _updaterId = new UpdaterId(appAddInId, new System.Guid(Guid));

        public void Execute(UpdaterData data)
        {
            // Deletions made during synchronisation are ignored here.
            if (SynchronisationManager.IsSynchronisationActive is true) return;

            // The deleted ids are not read; DeleteInvalidRailings receives the whole document and
            // works out which railings to drop.
            RailingJournalV2.DeleteInvalidRailings(data.GetDocument());
        }

        public static void Initialise(UIControlledApplication uiapplication)
        {
            var railingChangeHostDeletion = new RailingDeleteUpdater(uiapplication.ActiveAddInId);
            // Registration is skipped when this id is already registered; true marks the updater
            // optional.
            if (UpdaterRegistry.IsUpdaterRegistered(railingChangeHostDeletion.GetUpdaterId()) is false)
                UpdaterRegistry.RegisterUpdater(railingChangeHostDeletion, true);

            UpdaterRegistry.AddTrigger(railingChangeHostDeletion.GetUpdaterId(), railingChangeHostDeletion.Filter, railingChangeHostDeletion.ChangeType);
        }

        public static void Unregister(UIControlledApplication uiapplication)
        {
            // The id comes from the add-in id and the fixed Guid, so this new instance matches the
            // registered updater.
            var railingChangeHostDeletion = new RailingDeleteUpdater(uiapplication.ActiveAddInId);
            UpdaterRegistry.UnregisterUpdater(railingChangeHostDeletion.GetUpdaterId());
        }

        public UpdaterId GetUpdaterId() => _updaterId;
        public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;
        public string GetUpdaterName() => "PastePanelOnHostDeleted_UpdaterName_05607F3F-DCCE-46F9-BA90-D209D9BE90B7";
        public string GetAdditionalInformation() => String.Empty;
    }
}

/*
 * Keeps isogypsums in step with their floors after edits. GetFilter and GetChangeType describe the
 * changes of interest: geometry changes or deletion of floors and roofs. Execute skips work while
 * the document synchronizes with central or when the slab storage asks to suspend updates. For
 * each modified element that parents isogypsums it asks the user, deletes that floor's curves and
 * regenerates them with the elevation, line style and base plane read from the old ones. After any
 * deletion it offers to remove isogypsums that have no parent.
 */
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Entities.Model;
using AI.RevitFloorIsogypsumGenerator.Properties;
using AI.RevitFloorIsogypsumGenerator.Services;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Updaters
{
    public class FloorsUpdater : IElementUpdater
    {
        private readonly IModelQueryFactory modelQueryFactory;
        private readonly IIsogypsumsCollector isogypsumsCollector;
        private readonly IFloorIsogypsumsGenerator isogypsumsGenerator;
        private readonly IFloorIsogypsumsAutomaticalUpdateDialog automaticalUpdateDialog;
        private readonly IFloorOrphanedIsogypsumsAutomaticalDeleteDialog orphanedIsogypsumsAutomaticalDeleteDialog;
        private readonly UpdaterId updaterId;

        /// <summary>
        /// Set by the synchronizing event and cleared by the synchronized event, both subscribed in
        /// the constructor; while true, Execute does nothing.
        /// </summary>
        private bool documentSynchronizingWithCentral;

        
        public FloorsUpdater(
            UIControlledApplication application,
            IModelQueryFactory modelQueryFactory,
            IIsogypsumsCollector isogypsumsCollector,
            IFloorIsogypsumsGenerator isogypsumsGenerator,
            IFloorIsogypsumsAutomaticalUpdateDialog automaticalUpdateDialog,
            IFloorOrphanedIsogypsumsAutomaticalDeleteDialog orphanedIsogypsumsAutomaticalDeleteDialog)
        {
            this.modelQueryFactory = modelQueryFactory;
            this.isogypsumsCollector = isogypsumsCollector;
            this.isogypsumsGenerator = isogypsumsGenerator;
            this.automaticalUpdateDialog = automaticalUpdateDialog;
            this.orphanedIsogypsumsAutomaticalDeleteDialog = orphanedIsogypsumsAutomaticalDeleteDialog;
            // The id combines the add-in id with the GUID from the resources, so it is the same in
            // every session.
            updaterId = new UpdaterId(application.ActiveAddInId, new System.Guid(ResourceNames.UpdaterGuid));

            application.ControlledApplication.DocumentSynchronizingWithCentral += OnDocumentSynchronizingWithCentral;
            application.ControlledApplication.DocumentSynchronizedWithCentral += OnDocumentSynchronizedWithCentral;
        }



        public void Execute(UpdaterData data)
        {
            if (documentSynchronizingWithCentral)
            {
                return;
            }

            var document = data.GetDocument();
            var storage = new IsogypsumUpdateSlabStorageForUpdater(document);
            // The suspend check only runs when the storage found its schema; without it updates go
            // ahead.
            if (storage.Schema != null && storage.NeedsToBeSuspended())
            {
                return;
            }

            // Modified ids may include roofs or floors without isogypsums; RegenerateIsogypsums
            // ignores those.
            RegenerateIsogypsums(document, data.GetModifiedElementIds());

            // Any deletion in this change triggers the orphan search; the deleted ids themselves
            // are not inspected.
            var floorHasBeenDeleted = data.GetDeletedElementIds().Any();
            if (floorHasBeenDeleted)
            {
                DeleteOrphanedIsogypsums(document);
            }
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public string GetUpdaterName()
        {
            return ResourceNames.UpdaterName;
        }

        public string GetAdditionalInformation()
        {
            return ResourceNames.UpdaterAdditionalInformation;
        }

        public ElementFilter GetFilter()
        {
            return modelQueryFactory.CreateFloorOrRoofFilter();
        }

        public ChangeType GetChangeType()
        {
            // Triggers are limited to geometry changes and deletions of elements passing
            // GetFilter.
            var result = ChangeType.ConcatenateChangeTypes(
                Element.GetChangeTypeGeometry(),
                Element.GetChangeTypeElementDeletion());

            return result;
        }


        private void RegenerateIsogypsums(Document document, IEnumerable<ElementId> elementIds)
        {
            // The parent data must be read before the old curves are deleted, because the
            // elevation, line style and base plane are stored on those curves.
            var aidedFloors = isogypsumsCollector.FindIsogypsumsParentFloors(document);
            // For example, if a floor with isogypsums and a roof without any both change, only the
            // floor is kept; if none qualify, or the user declines, nothing is deleted or created.
            var contentsToUpdate = elementIds
                .Where(aidedFloors.Contains)
                .Select(document.GetElement)
                .Cast<HostObject>()
                .ToList();

            var containsFloorsToUpdate = contentsToUpdate.Any();
            if (!containsFloorsToUpdate || !automaticalUpdateDialog.PromptIsogypsumsUpdate())
            {
                return;
            }

            var oldIsogypsumIds = isogypsumsCollector.FindIsogypsums(document, contentsToUpdate);
            // Only the curves of the floors being updated are removed; other floors keep theirs.
            document.Delete(oldIsogypsumIds);

            foreach (var floor in contentsToUpdate)
            {
                // The indexer returns the elevation stored for this floor.
                var elevation = aidedFloors[floor.Id];
                isogypsumsGenerator.CreateIsogypsums(
                    floor, 
                    elevation, 
                    aidedFloors.GetLineStyle(floor.Id),
                    aidedFloors.GetElevationBase(floor.Id));
            }
        }

        private void DeleteOrphanedIsogypsums(Document document)
        {
            // An orphan is an isogypsum whose stored parent id is invalid; the user is asked
            // before any are deleted.
            var orphanedIsogypsums = isogypsumsCollector.FindOrphanedIsogypsums(document);
            var containsOrphanedIsogypsums = orphanedIsogypsums.Any();
            if (!containsOrphanedIsogypsums || !orphanedIsogypsumsAutomaticalDeleteDialog.PromptRemoveOrphanedIsogypsums())
            {
                return;
            }

            document.Delete(orphanedIsogypsums);
        }



        private void OnDocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            documentSynchronizingWithCentral = true;
        }

        private void OnDocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            documentSynchronizingWithCentral = false;
        }
    }
}

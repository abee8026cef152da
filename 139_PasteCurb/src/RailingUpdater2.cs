/*
 * Revit dynamic updater that fires on any change to a RailingType carrying extensible storage of
 * the RailingTypeStorageV2 schema. When no synchronisation is active, it clears railings without
 * openings in the changed document and raises the profile-check event with the updater data. The
 * static RegisterUpdater and UnregisterUpdater build an instance from the add-in id and pass it to
 * RevitUpdaterRegister. The fixed GUID combines with that id into the same UpdaterId, so both
 * calls refer to one updater.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Storages;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.Entities.SynchronisationManagerNS;
using PasteCurb.Events.CheckProfileInRailingTypeEventNS;
using PasteCurb.IoC;
using PasteCurb.Updaters;

internal sealed class RailingUpdater2 : IRevitUpdater
    {
        /// <summary>
        /// Must stay constant: unregistration builds a new instance and matches the registered one
        /// only through this GUID and the add-in id.
        /// </summary>
        private readonly Guid _guid = new Guid("02ADB561-9029-435C-8036-94188CA71F63");
        private readonly UpdaterId _updaterId;
        private IStoragesClearer _storagesClearer = new StoragesClearer();
       
        public RailingUpdater2(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, _guid);
        }
        /// <summary>
        /// Both conditions must hold: the element is a RailingType and it has storage of that
        /// schema. A new filter is built on each get.
        /// </summary>
        public ElementFilter Filter
        {
            get
            {
                ElementFilter categoryFilter = new ElementClassFilter(typeof(RailingType));
                var extensibleStorageFilter = new ExtensibleStorageFilter(RailingTypeStorageV2.Guid);
                return new LogicalAndFilter(categoryFilter, extensibleStorageFilter);
            }
        }

        public Autodesk.Revit.DB.ChangeType ChangeType
        {
            get
            {
                // Any kind of change to a matching element triggers Execute.
                return Autodesk.Revit.DB.Element.GetChangeTypeAny();
            }
        }

        public void Execute(UpdaterData updaterData)
        {
            var synch = IoCContainer.MainResolve<ISynchronisationManager>();
            // The manager is resolved from the container on every call; while synchronisation is
            // active, the updater does nothing at all.
            if (synch.IsSynchronisationActive == false)
            {
                _storagesClearer.ClearAllRailingsWithoutOpeningsInDocument(updaterData.GetDocument());
                CheckProfileInRailingTypeEvent.Raise(updaterData);
            }
        }

        public static void RegisterUpdater(UIControlledApplication uiApp)
        {
            var updater = new RailingUpdater2(uiApp.ActiveAddInId);
            RevitUpdaterRegister.Register(updater);
        }
        public static void UnregisterUpdater(UIControlledApplication uiApp)
        {
            var updater = new RailingUpdater2(uiApp.ActiveAddInId);
            RevitUpdaterRegister.Unregister(updater);
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            // The change priority Revit uses to decide when this updater runs relative to others.
            return Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
        }

        public string GetUpdaterName()
        {
            return "ChangeCurbType";
        }

        public string GetAdditionalInformation()
        {
            // Translated on each call, so the description follows whichever table is loaded at
            // that moment.
            return IoCContainer.MainResolve<ILocalizationService>().Translate2(MultiLangKey.ChangeCurbsName);
        }
}

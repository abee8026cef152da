/*
 * Revit dynamic updater that reacts to any change of a railing carrying the identity storage
 * schema. On each run, unless synchronisation is active, it asks the railing journal whether every
 * modified railing still has a valid host. If any host is invalid it asks the user, then either
 * hands the document to DetachRailingMessage.Throw or removes the journal entries and identity
 * storage of all modified railings. Initialise registers the updater and adds its trigger, and
 * Unregister removes it by the same id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PasteRailing.Messages;
using PasteRailing.MainLogic;
using PasteRailing.Storages;
using PasteRailing.SynchronisationManagerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.Updaters
{
    class RailingChangeHostUpdater : IUpdater
    {
        private const string Guid = "2300BD86-2DDD-429A-9C5E-03CC6C899595";
        private readonly UpdaterId _updaterId;
        private Document _doc;

        /// <summary>
        /// Only railings that hold an entity of the identity storage schema pass both filters and
        /// trigger the updater.
        /// </summary>
        private ElementFilter Filter => new LogicalAndFilter(new ElementClassFilter(typeof(Railing)),
                                                new ExtensibleStorageFilter(new System.Guid(RailingIdentityStorageV2.Guid)));

        /// <summary>
        /// GetChangeTypeAny fires on any change to a matching element, not only geometry changes.
        /// </summary>
        private ChangeType ChangeType => Element.GetChangeTypeAny();

        public RailingChangeHostUpdater(AddInId appAddInId) => _updaterId = new UpdaterId(appAddInId, new System.Guid(Guid));

        public void Execute(UpdaterData data)
        {
            // While synchronisation runs, the updater returns at once, so edits made then cause no
            // check or prompt.
            if (SynchronisationManager.IsSynchronisationActive is true) return;

            _doc = data.GetDocument();

            // Railings are collected by UniqueId because the journal lookups and deletion take
            // unique ids.
            var modifiedRailings = data.GetModifiedElementIds().Select(_doc.GetElement).Select(s => s.UniqueId).ToList();

            // One railing with an invalid host is enough to prompt the user for the whole batch.
            bool hasMoved = modifiedRailings.Any(x => RailingJournalV2.IsRailingHostValid(_doc, x) == false);

            if (hasMoved is false) return;

            bool userAnswer = DetachRailingMessage.ShowDeleteMessage();

            if (userAnswer == false)
            {
                // On refusal, journal and storage are left untouched.
                DetachRailingMessage.Throw(_doc);
                return;
            }

            // Journal entries and storage are removed for every modified railing, including those
            // whose hosts were still valid.
            RailingJournalV2.Delete(_doc, modifiedRailings);
            RailingIdentityStorageV2.Remove(data.GetModifiedElementIds().Select(_doc.GetElement).ToList());
        }

        public static void Initialise(UIControlledApplication uiapplication)
        {
            var railingChangeHost = new RailingChangeHostUpdater(uiapplication.ActiveAddInId);
            // Registration is guarded because registering the same updater id twice would fail;
            // true marks it optional.
            if (UpdaterRegistry.IsUpdaterRegistered(railingChangeHost.GetUpdaterId()) is false) 
                UpdaterRegistry.RegisterUpdater(railingChangeHost, true);

            UpdaterRegistry.AddTrigger(railingChangeHost.GetUpdaterId(), railingChangeHost.Filter, railingChangeHost.ChangeType);
        }

        /// <summary>
        /// Метод для снятия обработчика события перемещения панели самого с хоста
        /// </summary>
        /// <param name="uiapplication"></param>
        public static void Unregister(UIControlledApplication uiapplication)
        {
            // A fresh instance yields the same UpdaterId, built from the add-in id and the fixed
            // Guid, so it unregisters the one registered earlier.
            var railingChangeHost = new RailingChangeHostUpdater(uiapplication.ActiveAddInId);
            UpdaterRegistry.UnregisterUpdater(railingChangeHost.GetUpdaterId());
        }

        public UpdaterId GetUpdaterId() => _updaterId;
        public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;
        public string GetUpdaterName() => "PastePanelOnHostMoved_UpdaterName_96F198C1-FA25-470F-B2FA-9B4B9C34A161";
        public string GetAdditionalInformation() => String.Empty;
    }
}

/*
 * Registers a Revit dynamic updater that reacts when elements matched by the link element filter
 * are deleted. Register adds the updater and its deletion trigger. Enable and Disable flip a flag
 * the updater checks when it runs, and Unregister removes it by id. When it acts, it points the
 * main entities at the changed document, rebuilds the combo box items from it and deletes orphaned
 * links.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.LinkFileManagerNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.IoC;
using System;
using InsertCivilData.Entities.FiltersFactoryNS;

namespace InsertCivilData.Entities.Updaters.RevitUpdaters.UpdatersEntities
{
    internal class LinkElementDeleteUpdater : IRevitUpdater
    {
        private LinkElementDeleteUpdaterInstance _updater;
        public LinkElementDeleteUpdater(UIControlledApplication uiControlledApplication)
        {
            _updater = new LinkElementDeleteUpdaterInstance(uiControlledApplication);
        }

        public void Register()
        {
            if (_updater == null)
            {
                return;
            }
            // The second argument registers the updater as optional in Revit's registry.
            UpdaterRegistry.RegisterUpdater(_updater, true);
            var filter = IoCContainer.ResolveMain<IFiltersFactory>().LinkElementFilter;
            // The trigger fires only when an element passing the filter is deleted. The filter is
            // resolved from the container here, so the factory must be available at registration.
            UpdaterRegistry.AddTrigger(_updater.GetUpdaterId(), filter,
                Element.GetChangeTypeElementDeletion());
        }

        public void Unregister()
        {
            if (_updater == null)
            {
                return;
            }
            UpdaterRegistry.UnregisterUpdater(_updater.GetUpdaterId());
        }

        public void Enable()
        {
            if (_updater == null)
            {
                return;
            }
            _updater.IsEnabled = true;
        }

        public void Disable()
        {
            if (_updater == null)
            {
                return;
            }
            _updater.IsEnabled = false;
        }

        private class LinkElementDeleteUpdaterInstance : IUpdater
        {
            /// <summary>
            /// Each read builds a new Guid from the same fixed text, so the updater id is the same
            /// every session.
            /// </summary>
            private Guid _guid => new Guid("4ad18ad6-fb93-4fbc-9759-7b86c25f3375");
            private UpdaterId _updaterId;
            public LinkElementDeleteUpdaterInstance(UIControlledApplication uiControlledApplication)
            {
                _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, _guid);
            }

            /// <summary>
            /// The auto-property starts as false, so Execute does nothing until Enable has been
            /// called.
            /// </summary>
            public bool IsEnabled
            {
                get;
                set;
            }

            public void Execute(UpdaterData data)
            {
                Document doc = data.GetDocument();

                // The synchronisation check comes before the enabled flag: while synchronising,
                // deletions are ignored even when the updater is enabled.
                if (IoCContainer.ResolveMain<ISynchronisationManager>().IsSynchronising)
                {
                    return;
                }

                if (!IsEnabled)
                {
                    return;
                }

                var mainRevitEntities = IoCContainer.ResolveMain<IMainRevitEntities>();
                var comboBoxItemsCollector = IoCContainer.ResolveMain<IComboBoxItemsCollector>();
                var linkFileManager = IoCContainer.ResolveMain<ILinkFileManager>();
                // The changed document is stored on the shared entities before the combo box items
                // are collected and orphaned links are deleted.
                mainRevitEntities.Document = doc;
                comboBoxItemsCollector.Collect(doc);
                linkFileManager.DeleteOrphaned(doc);

            }

            public UpdaterId GetUpdaterId()
            {
                return _updaterId;
            }

            public ChangePriority GetChangePriority()
            {
                // Revit uses this priority to place the updater among other updaters reacting to
                // the same change.
                return ChangePriority.MEPCalculations;
            }

            public string GetUpdaterName()
            {
                return "LinkElementDeleteUpdater";
            }

            public string GetAdditionalInformation()
            {
                return "Удаляет файл и свайт, если на их элемент была создана поверхность";
            }
        }
    }
}

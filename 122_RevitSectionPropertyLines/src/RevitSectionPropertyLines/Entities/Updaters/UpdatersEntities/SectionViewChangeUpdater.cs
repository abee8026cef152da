/*
 * Registers a Revit updater that fires on any change to section views carrying a LineStyleStorage
 * entity and rebuilds the property lines on those views. Register builds
 * SectionViewChangeUpdaterImpl, registers it as optional and adds the trigger; Unregister removes
 * it by id and must follow Register. Execute skips the rebuild during a synchronise-with-central
 * and otherwise passes the views from GetUpdatedSectionViews to the section line builder.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities.SectionLineBuilderNS;
using RevitSectionPropertyLines.Entities.Storage.LineStyleStorageNS;
using RevitSectionPropertyLines.Entities.SynchronisationManagerNS;
using RevitSectionPropertyLines.IoC;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public partial class SectionViewChangeUpdater : IRevitUpdater
    {
        /// <summary>
        /// Null until Register; Unregister dereferences it.
        /// </summary>
        private IUpdater? updater;

        public SectionViewChangeUpdater()
        {
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            updater = new SectionViewChangeUpdaterImpl(uiControlledApplication);

            UpdaterRegistry.RegisterUpdater(updater, true);

            // Both conditions must hold: the element is a ViewSection and it has an entity of the
            // LineStyleStorage schema, so views never given a style through SetToView do not
            // trigger.
            var filter = new LogicalAndFilter(new ElementClassFilter(typeof(ViewSection)),
                new ExtensibleStorageFilter(LineStyleStorage.Guid));
            var changeType = Element.GetChangeTypeAny();

            UpdaterRegistry.AddTrigger(
                updater.GetUpdaterId(),
                filter,
                changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(updater!.GetUpdaterId());
        }

        private sealed partial class SectionViewChangeUpdaterImpl : IUpdater
        {
            /// <summary>
            /// Fixed GUID keeps the updater id the same across sessions.
            /// </summary>
            private Guid guid = new("491344ff-9064-4c88-85fa-17f98203617a");
            private UpdaterId? updaterId;

            private Document? doc;

            public SectionViewChangeUpdaterImpl(UIControlledApplication app)
            {
                updaterId = new UpdaterId(app.ActiveAddInId, guid);
            }

            public void Execute(UpdaterData data)
            {
                // The sync flag is resolved from the container on each call.
                if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                {
                    return;
                }

                doc = data.GetDocument();

                // Views come from GetUpdatedSectionViews for this trigger's data.
                var sectionViews = GetUpdatedSectionViews(data);
                IoCContainer.MainResolve<ISectionLineBuilder>().RebuildOnViews(doc, sectionViews, false);
            }

            public UpdaterId GetUpdaterId()
            {
                return updaterId!;
            }

            public ChangePriority GetChangePriority()
            {
                // Views priority, unlike the property-line updaters.
                return ChangePriority.Views;
            }

            public string GetUpdaterName()
            {
                return "Fire property lines section projection line style updater.";
            }

            public string GetAdditionalInformation()
            {
                return "Moves the projection lines when the section view is changed.";
            }
        }
    }
}

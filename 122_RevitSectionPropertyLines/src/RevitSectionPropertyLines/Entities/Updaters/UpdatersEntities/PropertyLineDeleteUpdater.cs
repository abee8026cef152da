/*
 * Registers a Revit updater that fires when property lines are deleted and removes section
 * property lines left without a source from every view. Register creates DeleteUpdaterImpl,
 * registers it as optional and adds a deletion trigger on the property-lines filter from the IoC
 * container; Unregister removes it by id and needs Register to have run first. Execute does
 * nothing during a synchronise-with-central.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.SectionLineBuilderNS;
using RevitSectionPropertyLines.Entities.SynchronisationManagerNS;
using RevitSectionPropertyLines.IoC;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public class PropertyLineDeleteUpdater : IRevitUpdater
    {
        private IUpdater? updater;

        public PropertyLineDeleteUpdater()
        {
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            updater = new DeleteUpdaterImpl(uiControlledApplication);

            UpdaterRegistry.RegisterUpdater(updater, true);

            var elementFilter = IoCContainer.MainResolve<IModelQueryFactory>().CreatePropertyLinesFilter();
            // Deletion only, so this updater never fires for additions or edits.
            var changeType = Element.GetChangeTypeElementDeletion();

            UpdaterRegistry.AddTrigger(
                updater.GetUpdaterId(),
                elementFilter,
                changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(updater!.GetUpdaterId());
        }

        private sealed class DeleteUpdaterImpl : IUpdater
        {
            /// <summary>
            /// Fixed GUID gives the same updater id in each session.
            /// </summary>
            private Guid guid = new("9b4ae6b1-9231-4eaf-ba49-17f50d28e323");
            private UpdaterId? updaterId;

            /// <summary>
            /// Keeps the document of the last Execute call.
            /// </summary>
            private Document? doc;
            private readonly ElementFilter elementFilter;

            public DeleteUpdaterImpl(UIControlledApplication app)
            {
                updaterId = new UpdaterId(app.ActiveAddInId, guid);

                elementFilter = IoCContainer.MainResolve<IModelQueryFactory>()
                    .CreatePropertyLinesFilter();
            }

            public void Execute(UpdaterData data)
            {
                // The flag comes from SynchronisationManager, resolved from the container on each
                // call.
                if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                {
                    return;
                }

                doc = data.GetDocument();

                // Unlike the add and change updaters, it passes no element list; the builder
                // sweeps all views for orphaned section property lines.
                IoCContainer.MainResolve<ISectionLineBuilder>().RemoveOrphanedSectionPropertyLinesFromAllViews(doc);
            }

            public UpdaterId GetUpdaterId()
            {
                return updaterId!;
            }

            public ChangePriority GetChangePriority()
            {
                return ChangePriority.GridsLevelsReferencePlanes;
            }

            public string GetUpdaterName()
            {
                return "Fire property lines delete updater.";
            }

            public string GetAdditionalInformation()
            {
                return "Creates wanted projected differentiated verticals from geometry.";
            }
        }
    }
}

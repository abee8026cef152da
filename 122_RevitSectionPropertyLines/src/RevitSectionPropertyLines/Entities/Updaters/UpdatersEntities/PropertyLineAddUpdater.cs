/*
 * Registers a Revit updater that fires when property lines are added and rebuilds their section
 * property lines on all views. Register creates the nested AddUpdaterImpl, registers it as
 * optional and adds an addition trigger on the property-lines filter from the IoC container;
 * Unregister removes it by the same id. Execute resolves its collaborators from the container on
 * each call and does nothing while a synchronise-with-central is active.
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
    public partial class PropertyLineAddUpdater : IRevitUpdater
    {
        /// <summary>
        /// Null until Register runs; Unregister dereferences it, so it must come after Register.
        /// </summary>
        private IUpdater? updater;

        public PropertyLineAddUpdater()
        {
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            updater = new AddUpdaterImpl(uiControlledApplication);

            UpdaterRegistry.RegisterUpdater(updater, true);

            var elementFilter = IoCContainer.MainResolve<IModelQueryFactory>().CreatePropertyLinesFilter();
            // Addition only; edits and deletions are handled by the change and delete updaters.
            var changeType = Element.GetChangeTypeElementAddition();

            UpdaterRegistry.AddTrigger(
                updater.GetUpdaterId(),
                elementFilter,
                changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(updater!.GetUpdaterId());
        }

        private sealed partial class AddUpdaterImpl : IUpdater
        {
            /// <summary>
            /// Fixed GUID keeps the updater id the same across sessions.
            /// </summary>
            private Guid guid = new("49018e89-a99c-453d-9f7e-ca6e11305583");
            private UpdaterId? updaterId;

            /// <summary>
            /// Holds the document of the most recent Execute call.
            /// </summary>
            private Document? doc;
            private readonly ElementFilter elementFilter;

            public AddUpdaterImpl(UIControlledApplication app)
            {
                updaterId = new UpdaterId(app.ActiveAddInId, guid);

                elementFilter = IoCContainer.MainResolve<IModelQueryFactory>()
                    .CreatePropertyLinesFilter();
            }

            public void Execute(UpdaterData data)
            {
                // Skips the rebuild while SynchronisationManager reports a sync with central.
                if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                {
                    return;
                }

                doc = data.GetDocument();

                var propertyLines = GetPropertyLines(data);

                // Hands the lines returned by GetPropertyLines for this trigger to the builder.
                IoCContainer.MainResolve<ISectionLineBuilder>().RebuildPropertyLinesOnAllViews(doc, propertyLines);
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
                return "Fire property lines updater";
            }

            public string GetAdditionalInformation()
            {
                return "Creates wanted projected vertical lines of various pieces of geometry from sketch lines.";
            }
        }
    }
}

/*
 * Registers a Revit updater that fires on any change to property lines and rebuilds their section
 * property lines on all views. Register builds ChangeUpdaterImpl, registers it as optional and
 * adds a trigger that pairs the property-lines filter from the IoC container with
 * GetChangeTypeAny. Execute exits while a synchronise-with-central is active; otherwise it hands
 * the lines from GetPropertyLines to the section line builder.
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
    public partial class PropertyLineChangeUpdater : IRevitUpdater
    {
        /// <summary>
        /// Set by Register; Unregister uses it with the null-forgiving operator, so calling
        /// Unregister first throws.
        /// </summary>
        private IUpdater? updater;

        public PropertyLineChangeUpdater()
        {
        }

        public void Register(UIControlledApplication uiControlledApplication)
        {
            updater = new ChangeUpdaterImpl(uiControlledApplication);

            UpdaterRegistry.RegisterUpdater(updater, true);

            var elementFilter = IoCContainer.MainResolve<IModelQueryFactory>().CreatePropertyLinesFilter();
            // Same filter as the add and delete updaters; only the change type differs.
            var changeType = Element.GetChangeTypeAny();

            UpdaterRegistry.AddTrigger(
                updater.GetUpdaterId(),
                elementFilter,
                changeType);
        }

        public void Unregister()
        {
            UpdaterRegistry.UnregisterUpdater(updater!.GetUpdaterId());
        }

        private sealed partial class ChangeUpdaterImpl : IUpdater
        {
            /// <summary>
            /// Fixed GUID keeps the updater id the same across sessions.
            /// </summary>
            private Guid guid = new("2186c93d-d30f-4cd2-a73f-f71c3c5f4dc7");
            private UpdaterId? updaterId;

            /// <summary>
            /// Holds the document of the most recent Execute call.
            /// </summary>
            private Document? doc;
            private readonly ElementFilter elementFilter;

            public ChangeUpdaterImpl(UIControlledApplication app)
            {
                updaterId = new UpdaterId(app.ActiveAddInId, guid);

                elementFilter = IoCContainer.MainResolve<IModelQueryFactory>()
                    .CreatePropertyLinesFilter();
            }

            public void Execute(UpdaterData data)
            {
                // The sync flag is resolved from the container on each call.
                if (IoCContainer.MainResolve<ISynchronisationManager>().IsSynchronisationActive)
                {
                    return;
                }

                doc = data.GetDocument();

                var propertyLines = GetPropertyLines(data);

                // Same rebuild call as the add updater; only the trigger differs.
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
                return "Fire property lines change updater";
            }

            public string GetAdditionalInformation()
            {
                return "Updates the change to one of the property lines.";
            }
        }
    }
}

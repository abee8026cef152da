/*
 * Dynamic model updater that reacts when section views or property lines change or are deleted.
 * Initialize builds its UpdaterId, registers the updater and adds one trigger, then subscribes to
 * the synchronise-with-central events that toggle isSynchronising. Execute returns at once during
 * a synchronisation; otherwise it collects the detail lines that the model query factory's
 * sketch-projection filter matches in the document. The injected collaborators are kept for the
 * updater's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitSectionPropertyLines.Entities.Dimensions;
using RevitSectionPropertyLines.Entities.Lines;
using RevitSectionPropertyLines.Entities.Model;
using RevitSectionPropertyLines.Entities.Storage;

namespace RevitSectionPropertyLines.Entities.Updaters
{
    public class RevitPropertyLineProjectedSketchUpdater : IPropertyLineProjectedSketchUpdater
    {
        private readonly IModelQueryFactory modelQueryFactory;
        private readonly IPropertyLineSketchLinesCollector sketchLinesCollector;
        private readonly ISectionPropertyProjectionLineStorage projectionLineStorage;
        private readonly IPropertyLineVerticalDimensionsFactory propertyLineVerticalDimensionsFactory;
        private readonly ISectionPropertyLineProjectionFactory sectionPropertyLineProjectionFactory;
        /// <summary>
        /// Set in Initialize just before RegisterUpdater, which reads it through GetUpdaterId.
        /// </summary>
        private UpdaterId? updaterId;
        /// <summary>
        /// This class's own sync flag, set by its event handlers rather than read from
        /// SynchronisationManager.
        /// </summary>
        private bool isSynchronising;

        public RevitPropertyLineProjectedSketchUpdater(IModelQueryFactory modelQueryFactory,
            IPropertyLineSketchLinesCollector sketchLinesCollector, ISectionPropertyProjectionLineStorage projectionLineStorage,
            IPropertyLineVerticalDimensionsFactory propertyLineVerticalDimensionsFactory, ISectionPropertyLineProjectionFactory sectionPropertyLineProjectionFactory)
        {
            this.modelQueryFactory = modelQueryFactory;
            this.sketchLinesCollector = sketchLinesCollector;
            this.projectionLineStorage = projectionLineStorage;
            this.propertyLineVerticalDimensionsFactory = propertyLineVerticalDimensionsFactory;
            this.sectionPropertyLineProjectionFactory = sectionPropertyLineProjectionFactory;
        }

        public void Initialize(UIControlledApplication application)
        {
            // The fixed GUID keeps the updater id the same across sessions for this add-in.
            updaterId = new UpdaterId(application.ActiveAddInId, new Guid("cf37e67b-3a56-430d-be15-3d702cee1c4c"));
            // The true argument registers the updater as optional.
            UpdaterRegistry.RegisterUpdater(this, true);

            // Only ViewSection and PropertyLine elements trigger the updater.
            var projectionLineFilter = new ElementMulticlassFilter(new[] { typeof(ViewSection), typeof(PropertyLine) });

            var addedTrigger = Element.GetChangeTypeAny();
            var deletedTrigger = Element.GetChangeTypeElementDeletion();
            // Combining the two change types lets both deletions and any change reported by
            // GetChangeTypeAny fire Execute.
            var changeType =
                ChangeType.ConcatenateChangeTypes(addedTrigger,
                    deletedTrigger);

            UpdaterRegistry.AddTrigger(updaterId, projectionLineFilter,
                changeType);

            application.ControlledApplication.DocumentSynchronizingWithCentral += EventOnSynchronizingStarted;
            application.ControlledApplication.DocumentSynchronizedWithCentral += EventOnSynchronized;
        }

        public void Execute(UpdaterData data)
        {
            // During a synchronise-with-central nothing is queried.
            if (isSynchronising)
            {
                return;
            }

            var doc = data.GetDocument();

            // Queries every matching detail line in the document, not only the elements named in
            // data.
            var sketchesPropertyLineProjections = GetSketchProjectionLines(doc).ToList();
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
            return "Update the projection property lines sketch lines.";
        }

        public string GetAdditionalInformation()
        {
            return "Updates the property lines dependent on the sketch location";
        }

        private IEnumerable<DetailLine?> GetSketchProjectionLines(Document document)
        {
            var sketchFilter = modelQueryFactory.CreatePropertyLineSketchProjectionLinesFilter();
            var sketchesPropertyLineProjections =
                new FilteredElementCollector(document).WherePasses(sketchFilter).Cast<DetailLine>().ToList();
            // Cast expects every element passing the filter to be a DetailLine, otherwise it
            // throws; ToList enumerates here, so any such throw happens inside this method.
            return sketchesPropertyLineProjections!;
        }

        private void EventOnSynchronizingStarted(object? sender,
            Autodesk.Revit.DB.Events.DocumentSynchronizingWithCentralEventArgs e)
        {
            isSynchronising = true;
        }

        private void EventOnSynchronized(object? sender,
            Autodesk.Revit.DB.Events.DocumentSynchronizedWithCentralEventArgs e)
        {
            isSynchronising = false;
        }
    }
}

/*
 * Rebuilds stored detail lines on section views when those views change, as a Revit dynamic model
 * updater. When a section is added, its stored view data is cleared. When a section is modified,
 * the lines on it that carry the line schema lead to their topo elements. Each topo's old lines
 * for that view and its view link are cleared, and new lines are made with the same styles. The
 * synchronize-with-central event handlers raise and lower a flag, and Execute does nothing while
 * it is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.TopoElementNS;
using TestExtractingScetchLines.ExtensibleStorage;

namespace TestExtractingScetchLines.Updaters
{
    public class SectionUpdater : IUpdater
    {
        /// <summary>
        /// Static, so every instance shares one id, and each construction overwrites it with the
        /// same add-in id and GUID.
        /// </summary>
        private static UpdaterId _mUpdaterId;
        /// <summary>
        /// Set at the start of Execute. DeleteCreatedView and GetLinesOnView read it, so they work
        /// only after Execute has assigned it.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// One flag for the whole application, not per document. It is true from the Synchronizing
        /// event until the Synchronized event.
        /// </summary>
        private bool _isSynchronizing = false;

        public SectionUpdater(UIControlledApplication controlledApplication)
        {
            _mUpdaterId = new UpdaterId(controlledApplication.ActiveAddInId,
                new Guid(Data.UpdaterSectionGuid));
            controlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += AfterSynch;
            controlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += OnSynch;
        }

        private void OnSynch(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            _isSynchronizing = true;
        }
        private void AfterSynch(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            _isSynchronizing = false;
        }

        public void Execute(UpdaterData data)
        {
            
            // While synchronizing, neither the added nor the modified ids are processed.
            if (_isSynchronizing)
            {
                return;
            }

            _doc = data.GetDocument();


            foreach (var id in data.GetAddedElementIds())
            {
                // The `as` cast gives null for any added element that is not a ViewSection.
                ViewStorage.DeleteEntity(_doc.GetElement(id) as ViewSection);
            }

            foreach (var id in data.GetModifiedElementIds())
            {
                var e = _doc.GetElement(id) as ViewSection;
                var topo = LineStorage.GetTopo(GetLinesOnView(e)); // собираю все отредактированные ранее линии

                foreach (var singleTopo in topo)
                {
                    var lines = TopoStorage.GetLines(singleTopo.GetElement(), e);
                    ViewStorage.DeleteTopo(e, singleTopo.GetElement());
                    // With no stored lines, nothing is regenerated for this topo.
                    if (!lines.Any())
                        continue;

                    // Styles are taken by name, one per line and in line order, before the lines
                    // are deleted, so the new lines can reuse them.
                    var lineStyles = lines.Select(s => s.LineStyle.Name).ToList();

                    // Null options mean no lines can be made for this topo. Any temporary view
                    // that was created is still removed.
                    var options = Utils.CreateOptionsForView(e, out var newView);
                    if (options == null)
                    {
                        DeleteCreatedView(newView);
                        continue;
                    }

                    ViewStorage.DeleteTopo(e, singleTopo.GetElement());
                    TopoStorage.DeleteLines(singleTopo.GetElement(), lines);

                    // The single topo and its lines are wrapped in one-element lists, so index 0
                    // of each list belongs to the same topo.
                    var detLinesForAllSingleTopo =
                        ExtractLines.CreateDetailLineandSaveDataToTheSchema(e,
                            new List<TopoElement> { singleTopo }, lineStyles, options, new List<List<CurveElement>> { lines });
                    // The temporary view is removed only after line creation, because the options
                    // built for it are used up to that point.
                    DeleteCreatedView(newView);
                    Utils.CheckLineVisibility(detLinesForAllSingleTopo, e);
                }
            }
        }

        /// <summary>
        /// Deletes only a view that is non-null, still valid and has a real id. Otherwise it does
        /// nothing.
        /// </summary>
        private void DeleteCreatedView(View newSection)
        {
            if (newSection == null)
                return;
            if (!newSection.IsValidObject)
                return;
            if (newSection.Id.Equals(ElementId.InvalidElementId))
                return;

            _doc.Delete(newSection.Id);
        }

        /// <summary>
        /// Keeps curve elements that carry the line-storage schema and whose sketch plane's owner
        /// view is the given view. For example, a stored line drawn on another section is left out.
        /// </summary>
        private List<CurveElement> GetLinesOnView(ViewSection view)
        {
            return new FilteredElementCollector(_doc)
                .OfClass(typeof(CurveElement))
                .WherePasses(new ExtensibleStorageFilter(new Guid(Data.LineStorageGuid)))
                .Where(x => x != null && x.IsValidObject)
                .Cast<CurveElement>()
                .Where(x => _doc.GetElement(x.SketchPlane.OwnerViewId)
                    .Id.Equals(view.Id)).ToList();
        }

        public string GetAdditionalInformation() => "Обновление подрезки";

        public ChangePriority GetChangePriority() => ChangePriority.InteriorWalls;

        public UpdaterId GetUpdaterId() => _mUpdaterId;

        public string GetUpdaterName() => "SectionUpdater";
    }
}

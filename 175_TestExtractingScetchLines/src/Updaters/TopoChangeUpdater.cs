/*
 * Regenerates stored detail lines on every section that shows a topography element when that
 * element changes, using Revit's dynamic updater interface. Added topography surfaces have their
 * stored topo entity cleared. Each modified element is turned into a TopoElement by
 * TopoElementFactory, and elements it returns null for are skipped. For every view listed in the
 * topo's storage that has lines, the old lines and the view-to-topo link are removed and new lines
 * are made with the previous styles, the same way the section updater does it. A flag set by the
 * synchronize-with-central events stops Execute from doing anything during synchronization.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using TestExtractingScetchLines.Common.TopoElementNS;

namespace TestExtractingScetchLines.Updaters
{
    public class TopoChangeUpdater : IUpdater
    {
        /// <summary>
        /// Static, so every instance shares one id, and each construction overwrites it.
        /// </summary>
        private static UpdaterId _mUpdaterId;
        private Document _doc;
        /// <summary>
        /// Raised by StartSynch and lowered by AfterSynch. It is application-wide and not per
        /// document.
        /// </summary>
        private bool _isSynchronising = false;

        public TopoChangeUpdater(UIControlledApplication uiContApp)
        {
            _mUpdaterId = new UpdaterId(uiContApp.ActiveAddInId, new System.Guid(Data.UpdaterTopoChangeGuid));
            uiContApp.ControlledApplication.DocumentSynchronizedWithCentral += AfterSynch;
            uiContApp.ControlledApplication.DocumentSynchronizingWithCentral += StartSynch;

        }
        private void AfterSynch(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            _isSynchronising = false;
        }

        private void StartSynch(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            _isSynchronising = true;
        }

        public void Execute(UpdaterData data)
        {
            if (_isSynchronising)
            {
                return;
            }
            // Stored here so DeleteCreatedView can delete from the same document.
            _doc = data.GetDocument();
            foreach (var id in data.GetAddedElementIds())
            {
                // Only TopographySurface elements survive the cast. Other added elements give
                // null.
                TopoStorage.DeleteEntity(_doc.GetElement(id) as TopographySurface);
            }

            // One factory is reused for all modified ids in this call.
            var tf = new TopoElementFactory();

            foreach (var id in data.GetModifiedElementIds())
            {
                Element element = null;
                TopoElement topo = null;
                element = _doc.GetElement(id);
                // A null result means the element is not a supported topo kind, so it is skipped.
                topo = tf.Get(element);

                if (topo == null)
                {
                    continue;
                }
                //Собираю все виды на которых есть линии топографии
                foreach (var sectView in TopoStorage.GetViews(topo.GetElement()))
                {
                    var lines = TopoStorage.GetLines(topo.GetElement(), sectView);
                    // Views with no remaining lines for this topo are left as they are.
                    if (lines.Any())
                    {
                        // Styles are captured by name, in line order, before the lines are
                        // deleted, so the new lines keep them.
                        var lineStyles = lines.Select(s => s.LineStyle.Name).ToList();

                        // Null options mean lines can't be made for this view. The temporary view
                        // that was output is still cleaned up.
                        var options = Utils.CreateOptionsForView(sectView, out var newView);
                        if (options == null)
                        {
                            DeleteCreatedView(newView);
                            continue;
                        }
                        // The link and the old lines are cleared only after the options have been
                        // obtained, so a failure leaves them in place.
                        ViewStorage.DeleteTopo(sectView, topo.GetElement());
                        TopoStorage.DeleteLines(topo.GetElement(), lines);

                        var detLinesForAllTopo =
                            ExtractLines.CreateDetailLineandSaveDataToTheSchema(sectView,
                               new System.Collections.Generic.List<TopoElement> { topo }, lineStyles, options, new System.Collections.Generic.List<System.Collections.Generic.List<CurveElement>> { lines });

                        // Deleted after creation, because the options depend on that view
                        // existing.
                        DeleteCreatedView(newView);
                        Utils.CheckLineVisibility(detLinesForAllTopo, sectView);
                    }

                }
            }
        }

        /// <summary>
        /// Deletes the view only when it is non-null, valid and has a real id.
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

        public string GetAdditionalInformation() => "Обновление";

        public ChangePriority GetChangePriority() => ChangePriority.DoorsOpeningsWindows;

        public UpdaterId GetUpdaterId() => _mUpdaterId;

        public string GetUpdaterName() => "TopoChangeUpdater";
    }
}

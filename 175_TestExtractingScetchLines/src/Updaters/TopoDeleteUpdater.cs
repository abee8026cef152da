/*
 * Revit updater that deletes curve elements whose stored topo link no longer resolves to a valid
 * element. The constructor subscribes to the synchronize-with-central start and end events. These
 * raise and clear a flag, and Execute does nothing while the flag is set. Otherwise Execute
 * gathers every element carrying the LineStorage schema and keeps those whose GetTopo result is
 * null or invalid. All of them are then deleted in one call. The updater id is static, so it is
 * shared by all instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.ExtensibleStorage;

namespace TestExtractingScetchLines.Updaters
{
    public class TopoDeleteUpdater : IUpdater
    {
        private static UpdaterId _mUpdaterId;
        private bool _isSynchronising;

        public TopoDeleteUpdater(UIControlledApplication uiContApp)
        {
            _isSynchronising = false;
            uiContApp.ControlledApplication.DocumentSynchronizingWithCentral += StartSynch;
            uiContApp.ControlledApplication.DocumentSynchronizedWithCentral += AfterSynch;

            // The id combines the add-in id with a fixed GUID, and GetUpdaterId returns it.
            _mUpdaterId = new UpdaterId(uiContApp.ActiveAddInId, new Guid(Data.UpdaterTopoDeleteGuid));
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
            // No lines are deleted while a synchronize with central is running.
            if (_isSynchronising) return;

            var doc = data.GetDocument();
            // The filter matches any element that holds an entity of the LineStorage schema, which
            // SetTopo writes onto curve elements.
            var lines =
                new FilteredElementCollector(doc).WherePasses(new ExtensibleStorageFilter(
                    new Guid(Data.LineStorageGuid)))
                    .Cast
                    <CurveElement>();
            // GetTopo runs up to twice per curve, and each run looks up the schema again.
            var topoElementList = lines
                .Where(x=> x != null && x.IsValidObject).ToList()
                .Where(x => LineStorage.GetTopo(x) == null || !LineStorage.GetTopo(x).IsValidObject);

            var idList = topoElementList.Select(s => s.Id).ToList();

            // Delete is called only when at least one orphaned line was found.
            if (idList.Any())
                doc.Delete(idList.ToList());
        }

        public string GetAdditionalInformation()
        {
            return "Обновляет линии в зависимости от \nпланировки помещений и отверстий в перекрытии";
        }

        public ChangePriority GetChangePriority()
        {
            // Tells Revit how to order this updater's changes against other updaters.
            return ChangePriority.RigidHostedDependents;
        }

        public UpdaterId GetUpdaterId()
        {
            return _mUpdaterId;
        }

        public string GetUpdaterName()
        {
            return "TopoElementDeleter";
        }
    }
}

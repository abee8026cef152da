/*
 * Checks topography surfaces against a reference copy held in a temporary metric project. Init
 * creates that document, copies the given topo into it with the last phase as its created phase,
 * and derives a threshold from the copy's area. Compare copies another topo in with the first
 * phase, reads two values from the reference copy, deletes the new copy and reports whether the
 * larger value is under the threshold. Call Init first, then Compare any number of times, then
 * Finish to close the temporary document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Common;

namespace InsertCivilData.Entities.TopographyComparerNS
{
    internal class TopographyComparer : ITopographyComparer
    {
        private Document _iniDoc;
        private Application _app;
        private TopographySurface _newTopo;
        private Document _tempDoc;
        private double _absoluteBorder;
        /// <summary>
        /// Fraction of the reference copy's area used as the comparison threshold.
        /// </summary>
        private const double RelativeBorder = 0.0001;
        private ElementId _lowestPhaseId;

        public TopographyComparer()
        {
        }

        /// <summary>
        /// False means the phase check failed and no reference copy was made. The temporary
        /// document is already open by then, so Finish still closes it.
        /// </summary>
        public bool Init(UIApplication uiApp, TopographySurface topo)
        {
            InitVariables(uiApp);
            _tempDoc = CreateTempDoc();
            var phaseIds = GetPhases();
            // Phases are ordered by sequence number: the earliest is kept for copies under check,
            // and the latest is used for the reference copy.
            ElementId lowestPhaseId = phaseIds.lowestPhaseId;
            ElementId highestPhaseId = phaseIds.highestPhaseId;
            if (!CheckPhases(lowestPhaseId, highestPhaseId))
            {
                return false;
            }

            _lowestPhaseId = lowestPhaseId;
            _newTopo = CopyTopo(topo, highestPhaseId);
            // Example: an area of 5000 in the parameter's internal units gives a threshold of 0.5.
            _absoluteBorder = GetAbsoluteBorder();
            return true;
        }

        private double GetAbsoluteBorder()
        {
            var rangeParam = _newTopo.get_Parameter(BuiltInParameter.ROOM_AREA);
            return rangeParam.AsDouble() * RelativeBorder;
        }

        private bool CheckPhases(ElementId lowestPhaseId, ElementId highestPhaseId)
        {
            // Both phases must be valid and must differ from each other.
            return !lowestPhaseId.Equals(ElementId.InvalidElementId) 
                && !highestPhaseId.Equals(ElementId.InvalidElementId)
                && !lowestPhaseId.Equals(highestPhaseId);
        }

        private void InitVariables(UIApplication uiApp)
        {
            _iniDoc=uiApp.ActiveUIDocument.Document;
            _app = uiApp.Application;
        }

        private TopographySurface CopyTopo(TopographySurface topo, ElementId phaseId)
        {
            using Transaction transaction = new Transaction(_tempDoc);
            transaction.Start("CopyWithCurrentPhase");
            var newTopo = CopyElement(topo.Id, _tempDoc);
            // The created phase is changed on the copy within the same transaction that made it,
            // so the copy is committed already in the chosen phase.
            var createdParameter = newTopo.get_Parameter(BuiltInParameter.PHASE_CREATED);
            createdParameter.Set(phaseId);
            transaction.Commit();
            return newTopo;
        }

        private TopographySurface CopyElement(ElementId topoId, Document tempDoc)
        {
            var elements = ElementTransformUtils
                .CopyElements(_iniDoc, new List<ElementId>(){topoId}, tempDoc, Transform.Identity, new CopyPasteOptions())
                .Select(tempDoc.GetElement);
            // Takes the first TopographySurface among the copied elements, or null if none was
            // copied.
            return elements.FirstOrDefault(x => x is TopographySurface) as TopographySurface;
        }

        private (ElementId lowestPhaseId, ElementId highestPhaseId) GetPhases()
        {
            var phases = new FilteredElementCollector(_tempDoc)
                .OfClass(typeof(Phase))
                .OrderBy(x => x.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger())
                .ToList();
            return (phases.FirstOrDefault()?.Id, phases.LastOrDefault()?.Id);
        }

        private Document CreateTempDoc()
        {
            return _app.NewProjectDocument(UnitSystem.Metric);
        }

        public bool Compare(TopographySurface topo)
        {
            // The checked topo exists in the temporary document only while the two values are
            // read, and it is deleted before the result is returned. Both values are read from the
            // reference copy, which sits in the highest phase.
            var topoToCheck = CopyTopo(topo, _lowestPhaseId);
            var x = _newTopo.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET).AsDouble();
            var y = _newTopo.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET).AsDouble();
            DeleteTopo(topoToCheck);
            var res = Math.Max(x, y);
            // Strict comparison: with a threshold of 0.5, a larger value of 0.49 gives true and
            // 0.5 gives false.
            return res < _absoluteBorder;
        }

        private void DeleteTopo(TopographySurface topo)
        {
            using Transaction transaction = new Transaction(_tempDoc);
            transaction.Start("DeleteTopo");
            _tempDoc.Delete(topo.Id);
            transaction.Commit();
        }

        private void FakeScope(TopographySurface topoToCheck)
        {
            using TopographyEditScope editScope = new TopographyEditScope(_tempDoc, "TopoComparing");
            editScope.Start(topoToCheck.Id);
            using Transaction transaction = new Transaction(_tempDoc);
            transaction.Start("TopoComparing");
            transaction.Commit();
            editScope.Commit(new EmptyFailurePreprocessor());
        }

        public void Finish()
        {
            // Closes without saving; call this after the last Compare.
            _tempDoc.Close(false);
        }
    }
}

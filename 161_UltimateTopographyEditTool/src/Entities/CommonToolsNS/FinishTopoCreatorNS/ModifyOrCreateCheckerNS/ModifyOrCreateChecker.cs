/*
 * Decides whether finishing a sketch should reshape the toposolid it started from or produce a new
 * one. IsModify stores the document, looks up the starting Toposolid by the reference geometry's
 * initial element id, reads its slab shape vertex positions and passes them with the sketch's
 * points to the points comparer. When the comparer reports at least six missed points, the user is
 * asked. The answer is written to the shared current state as Modify or Add and is also returned.
 * Otherwise the result is true and the state is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS
{
    internal class ModifyOrCreateChecker : IModifyOrCreateChecker
    {
        private const double PointsTolerance = 1e-6;
        /// <summary>
        /// The count at which a sketch is treated as a local edit: 5 missed points still returns
        /// true without asking, while 6 opens the prompt.
        /// </summary>
        private const int MissedPointsThreshold = 6;

        private readonly IPointsComparer _pointsComparer;
        private readonly IsPointInsideDefiner _isPointInsideDefiner;
        private readonly IModifyOrCreateNewToposolidMessage _modifyOrCreateNewToposolidMessage;
        private readonly ICurrentState _currentState;
        /// <summary>
        /// Set by Initialise at the start of each IsModify call and read by both private helpers,
        /// so neither helper may run before it.
        /// </summary>
        private Document _doc;

        public ModifyOrCreateChecker(IPointsComparer pointsComparer, IsPointInsideDefiner isPointInsideDefiner,
            IModifyOrCreateNewToposolidMessage modifyOrCreateNewToposolidMessage, ICurrentState currentState)
        {
            _pointsComparer = pointsComparer;
            _isPointInsideDefiner = isPointInsideDefiner;
            _modifyOrCreateNewToposolidMessage = modifyOrCreateNewToposolidMessage;
            _currentState = currentState;
        }

        public bool IsModify(Document doc, ReferenceGeometry referenceGeometry)
        {
            Initialise(doc);


            var initialTopoSolid = GetInitialToposolid(referenceGeometry);
            // With no usable starting toposolid there is nothing to modify, so false is returned
            // without prompting and without touching the current state.
            if (initialTopoSolid == null) return false;

            var pointsFromToposolid = GetPointsFromToposolid(initialTopoSolid);

            var allPointsInsideSketch = referenceGeometry.AllPointsInsideSketch;

            // if we found that many points are missed then we are considering this point creation more local 
            // then it better to trigger ask window for holes creation or modification
            var missedPoints = _pointsComparer.GetMissed(pointsFromToposolid, allPointsInsideSketch, true, PointsTolerance);
            if (missedPoints.Count >= MissedPointsThreshold)
            {
                var result = _modifyOrCreateNewToposolidMessage.Show();
                // Yes in the dialog maps to Modify, and any other outcome maps to Add.
                FinishCreationType finishCreationType = result ? FinishCreationType.Modify : FinishCreationType.Add;
                _currentState.FinishCreationType = finishCreationType;
                return result;
            }

            // Few missed points mean the sketch largely matches the existing toposolid, so it is
            // modified without asking.
            return true;
        }
        private IList<XYZ> GetPointsFromToposolid(Toposolid initialTopoSolid)
        {
            using (var mpment = initialTopoSolid.GetSlabShapeEditor())
            {
                // Vertices are read only with shape editing enabled. Enabling it changes the
                // element, so the document is regenerated before the vertex list is read.
                if (!mpment.IsEnabled)
                {
                    mpment.Enable();
                    _doc.Regenerate();
                }

                var vertices = mpment.SlabShapeVertices.Cast<SlabShapeVertex>();
                return vertices.Select(s => s.Position).ToList();
            }
        }
        private Toposolid GetInitialToposolid(ReferenceGeometry referenceGeometry)
        {
            // An invalid id, a deleted or invalid element, and an element that is not a Toposolid
            // all yield null.
            if (referenceGeometry.InitialElementId.Equals(ElementId.InvalidElementId)) return null;

            var elem = _doc.GetElement(referenceGeometry.InitialElementId);

            if (elem == null || !elem.IsValidObject) return null;

            return elem as Toposolid;
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}

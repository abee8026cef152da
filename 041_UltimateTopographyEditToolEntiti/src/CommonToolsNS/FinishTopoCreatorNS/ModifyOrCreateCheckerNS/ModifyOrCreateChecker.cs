/*
 * Decides whether finishing should modify the existing toposolid or create a new one. IsModify
 * stores the document, then resolves the reference geometry's initial element as a Toposolid. It
 * reads that toposolid's slab shape vertex positions and passes them, with the sketch's inside
 * points, to the points comparer's GetMissed. With fewer than two missed points the answer is
 * modify, and the user is not asked. Otherwise the dialog's answer is written to the shared
 * current state and returned. Initialise must run before the helpers, because they read the stored
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS
{
    internal class ModifyOrCreateChecker : IModifyOrCreateChecker
    {
        private readonly IPointsComparer _pointsComparer;
        private readonly IsPointInsideDefiner _isPointInsideDefiner;
        private readonly IModifyOrCreateNewToposolidMessage _modifyOrCreateNewToposolidMessage;
        private readonly ICurrentState _currentState;
        private Document _doc;
        
        public ModifyOrCreateChecker(IPointsComparer pointsComparer, IsPointInsideDefiner isPointInsideDefiner, IModifyOrCreateNewToposolidMessage modifyOrCreateNewToposolidMessage, ICurrentState currentState)
        {
            _pointsComparer = pointsComparer;
            _isPointInsideDefiner = isPointInsideDefiner;
            _modifyOrCreateNewToposolidMessage = modifyOrCreateNewToposolidMessage;
            _currentState = currentState;
        }
        
        /// <summary>
        /// Returns false when there is no initial toposolid: an invalid id, a missing or invalid
        /// element, or an element that is not a Toposolid. In that case and in the
        /// fewer-than-two-missed case, FinishCreationType is left unchanged.
        /// </summary>
        public bool IsModify(Document doc, ReferenceGeometry referenceGeometry)
        {
            Initialise(doc);
            var initialTopoSolid = GetInitialToposolid(referenceGeometry);
            if (initialTopoSolid == null)
            {
                return false;
            }
            var topoPoints = GetPointsFromToposolid(initialTopoSolid);
            var allSketchPointsInsideSketch = referenceGeometry.AllPointsInsideSketch;
            var missedPoints = _pointsComparer.GetMissed(topoPoints, allSketchPointsInsideSketch, true);
            // For example, zero or one missed point returns true with no prompt.
            if (missedPoints.Count < 2)
            {
                return true;
            }

            // True from the dialog maps to Modify and false maps to Create, and the same value is
            // returned.
            var shouldDelete = _modifyOrCreateNewToposolidMessage.Show();
            _currentState.FinishCreationType =
                shouldDelete ? FinishCreationType.Modify : FinishCreationType.Create;
            return shouldDelete;
        }


        private IList<XYZ> GetPointsFromToposolid(Toposolid initialTopoSolid)
        {
            // The editor is disposed when the method ends. If shape editing is off, it is enabled
            // and the document regenerated before the vertices are read, and enabling it changes
            // the element itself.
            using var editor = initialTopoSolid.GetSlabShapeEditor();
            if (!editor.IsEnabled)
            {
                editor.Enable();
                _doc.Regenerate();
            }
            return editor.SlabShapeVertices
                .Cast<SlabShapeVertex>()
                .Select(s => s.Position)
                .ToList();
        }

        private Toposolid GetInitialToposolid(ReferenceGeometry referenceGeometry)
        {
            // An invalid id short-circuits before any document lookup.
            if (referenceGeometry.InitialElementId.Equals(ElementId.InvalidElementId))
            {
                return null;
            }
            var element = _doc.GetElement(referenceGeometry.InitialElementId);
            if (element == null || !element.IsValidObject)
            {
                return null;
            }

            // An element of any other type yields null through the as cast.
            return element as Toposolid;
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}

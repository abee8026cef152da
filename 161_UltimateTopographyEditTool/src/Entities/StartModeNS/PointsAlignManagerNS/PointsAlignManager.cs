/*
 * Lets the user pick a face in Revit and passes the highlighted topography points that fall within
 * the faces' rectangle to the points aligner. Align stores the active document and primes the face
 * collector, then reads the pending action from the shared current state. Undo and Redo replay the
 * undo manager's history and set the action to CheckCurrent. The selection and finish actions stop
 * at once, and any other action starts one face pick. The picked reference is expanded into faces,
 * and the matching points go to the aligner; only a successful alignment refreshes crease previews
 * in a transaction and records an undo entry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.AlignPointsFaceCollectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.IoC;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    //основной класс создания выравнивания точек относительно указанных граней
    internal class PointsAlignManager : IPointsAlignManager
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly IAlignPointsFaceCollector _alignPointsFaceCollector;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IPointsAligner _pointsAligner;
        private readonly ICurrentState _currentState;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ICreaseManager _creaseManager;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;

        /// <summary>
        /// Set on every Align call from the active UI document; every later step reads these rather
        /// than the application.
        /// </summary>
        private UIDocument _uiDoc;
        private Document _doc;

        public PointsAlignManager(
            IFiltersFactory filtersFactory,
            IAlignPointsFaceCollector alignPointsFaceCollector,
            IRectangleCreator rectangleCreator,
            ITopoPointsCollector topoPointsCollector,
            IPointsAligner pointsAligner,
            ICurrentState currentState,
            IUndoRedoManager undoRedoManager,
            ICreaseManager creaseManager,
            IHighlightedTopoElementsManager highlightedTopoElementsManager)
        {
            _filtersFactory = filtersFactory;
            _alignPointsFaceCollector = alignPointsFaceCollector;
            _rectangleCreator = rectangleCreator;
            _topoPointsCollector = topoPointsCollector;
            _pointsAligner = pointsAligner;
            _currentState = currentState;
            _undoRedoManager = undoRedoManager;
            _creaseManager = creaseManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
        }

        /// <summary>
        /// InitVariables must run first, because the selection and the face collector both depend
        /// on the document it stores.
        /// </summary>
        public void Align(Autodesk.Revit.UI.UIApplication uiApplication)
        {
            InitVariables(uiApplication);
            StartMainSelection();
        }

        private void InitVariables(
            Autodesk.Revit.UI.UIApplication uiApplication)
        {
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
            // The collector gets the document here, before GetFaces is called on any picked
            // reference.
            _alignPointsFaceCollector.Init(_doc);
        }

        private void StartMainSelection()
        {
            // The loop continues only while a pass returns true; as written, every path of
            // StartSingleSelection returns false, so one pass is made per Align call.
            while (StartSingleSelection())
            {
            }
        }

        private bool StartSingleSelection()
        {
            // The action is read once, so changes made by Undo, Redo or GetReference during this
            // pass affect only the next Align call.
            var action = _currentState.PostAction;

            while (true)
            {
                if (action == PostAction.Undo)
                {
                    Undo();
                    return false;
                }

                // Redo is compared only for enum values ordered after Undo.
                if (action > PostAction.Undo)
                {
                    if (action == PostAction.Redo)
                    {
                        Redo();
                        return false;
                    }
                }

                switch (action)
                {
                    case PostAction.StartPickObjectSelection:
                    case PostAction.FinishWithAbort:
                    case PostAction.FinishWithSucceed:
                    case PostAction.StartRectangleSelection:
                    case PostAction.CheckCurrent:
                        return false;
                    // Any action not listed above, such as Nothing, leads to a face pick.
                    default: return StartPointsAlignment();
                }
            }
        }

        private void Undo()
        {
            _undoRedoManager.UndoLast();
            // CheckCurrent afterwards makes the next pass return without picking, and GetReference
            // turns it into Nothing when a pick is aborted.
            IoCContainer.CurrentState.PostAction = PostAction.CheckCurrent;
        }

        private void Redo()
        {
            _undoRedoManager.RedoLast();
            IoCContainer.CurrentState.PostAction = PostAction.CheckCurrent;
        }

        private bool StartPointsAlignment()
        {
            var reference = GetReference();

            // A null reference means the pick threw (for example when the user cancels), so
            // nothing is aligned.
            if (reference is null)
                return false;

            ProceedReference(reference);

            return false;
        }

        private void ProceedReference(
            Autodesk.Revit.DB.Reference reference)
        {
            var faces = _alignPointsFaceCollector.GetFaces(reference);

            // A reference that yields no faces leaves the document and the undo history untouched.
            if (faces is null || !faces.Any())
                return;

            var topoPoints = GetPoints(faces);
            
            // The aligner reports whether anything changed; a false result skips both the crease
            // refresh and the undo entry.
            var isAligned = _pointsAligner.Align(topoPoints, faces);
            
            if (!isAligned)
                return;
            
            UpdatePreviewCreases();
            // The undo entry is recorded after the crease refresh, so it is taken once both the
            // points and the previews have been updated.
            _undoRedoManager.AddToUndo();
        }

        private void UpdatePreviewCreases()
        {
            // Revit only allows document changes inside an open transaction, so the crease refresh
            // gets its own named one.
            using var updatePoints = new Transaction(_doc);
            updatePoints.Start("Update crease positions");
            _creaseManager.UpdatePreviewCreases();
            updatePoints.Commit();
        }

        private IList<ITopoPoint> GetPoints(IList<Autodesk.Revit.DB.Face> faces)
        {
            var rectangle = GetRectangle(faces);
            // A HashSet of every point owned by a highlighted element gives constant-time
            // membership tests for the filter below; membership relies on ITopoPoint equality.
            var highlightedPoints = _highlightedTopoElementsManager.GetHighlightedElements()
                .SelectMany(s => s.GetTopoPoints())
                .ToHashSet();
            
            // Only points that lie inside the faces' rectangle and also belong to a highlighted
            // element are returned, so points of non-highlighted elements are never passed to the
            // aligner, even under the faces.
            var result = _topoPointsCollector.GetTopoPointsInsideRectangleForgetElevation(rectangle)
                .Where(x => highlightedPoints.Contains(x))
                .ToList();

            return result;
        }

        private bool IsConnectedToHighlightedCrease(ITopoPoint topoPoint)
        {
            // The rectangle is built around the point's position with size 0.5, and it is used
            // only to narrow down which creases are checked.
            var rectangle = _rectangleCreator.GetRectangle(topoPoint.XYZPoint, 0.5);

            var creases = _creaseManager.GetCreasesIntersectRectangle(rectangle);

            var pointsOnCrease = creases
                .SelectMany(s => s.GetTopoPoints())
                .ToHashSet();

            // True only when the point is one of the points of a crease whose area meets that
            // rectangle.
            return pointsOnCrease.Contains(topoPoint);
        }

        private RTree.Rectangle GetRectangle(IList<Autodesk.Revit.DB.Face> faces)
        {
            return _rectangleCreator.GetRectangle(faces);
        }

        private Reference GetReference()
        {
            try
            {
                var message = IoCContainer.ResolveMain<IMultiLangManager>()
                    .GetValue(MultiLangKey.SelectFaceForAlign);
                
                // The pick is limited to faces accepted by the factory's filter, and the prompt
                // comes from the multilanguage manager.
                var reference = _uiDoc.Selection
                    .PickObject(ObjectType.Face, _filtersFactory.GetAddFacesSelectionFilter(_uiDoc), message);

                return reference;
            }
            catch (Exception)
            {
                // Any exception, including the one Revit throws when the user cancels a pick, ends
                // up here; a pending CheckCurrent is reset to Nothing, so the next Align call
                // starts a fresh pick.
                if(_currentState.PostAction.Equals(PostAction.CheckCurrent))
                    _currentState.PostAction = PostAction.Nothing;

                return null;
            }
        }
    }
}

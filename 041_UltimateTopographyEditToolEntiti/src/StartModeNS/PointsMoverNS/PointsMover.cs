/*
 * Moves or copies highlighted topography points and crease elements by a vector that the user
 * defines by picking a start point and an end point. Each pick runs inside a transaction that
 * draws a box preview and is then rolled back, so the preview never stays in the model. The view
 * state is saved before that rollback and restored after it. A move, or each copy step, is then
 * applied in separate committed transactions. Creases are refreshed and reselected, and an undo
 * step is recorded. InitiateVariables must run before any transaction, because every transaction
 * uses the document it stores.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS
{
    /// <summary>
    /// Drives the interactive move and copy commands, using injected managers for the topography,
    /// highlighting, creases, picking filters and undo history.
    /// </summary>
    internal class PointsMover : IPointsMover
    {
        #region Readonly fields
        private readonly ITopoManager _topoManager;
        private readonly IBoxPreviewCreator _boxPreviewCreator;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IPointMovePlaneManager _pointMovePlaneManager;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly IViewModelManager _viewModelManager;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly ICreaseManager _creaseManager;
        private readonly IMultiLangManager _multiLang;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IViewNavigator _viewNavigator;
        private readonly ITopoPointsCollector _topoPointsCollector;
        #endregion

        #region Fields
        /// <summary>
        /// Document and UI document of the active view, reassigned at the start of each command.
        /// </summary>
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// End point of the previous copy step, reused as the start point of the next step in a
        /// chained copy.
        /// </summary>
        private XYZ _lastPoint;
        /// <summary>
        /// Elements produced by the most recent copy step; they are both the preview and the source
        /// for the next step.
        /// </summary>
        private IList<IHighlightElement> _lastPoints;
        #endregion

        #region Constructors
        public PointsMover(
           ITopoManager topoManager,
           IBoxPreviewCreator boxPreviewCreator,
           IFiltersFactory filtersFactory,
           IPointMovePlaneManager pointMovePlaneManager,
           IHighlightedTopoElementsManager highlightedTopoElementsManager,
           IViewModelManager viewModelManager,
           ISketchPlaneManager sketchPlaneManager,
           IUndoRedoManager undoRedoManager,
           ICreaseManager creaseManager,
           IMultiLangManager multiLang,
           ITemporaryPointsStorage temporaryPointsStorage,
           IViewNavigator viewNavigator,
           ITopoPointsCollector topoPointsCollector)
        {
            _topoManager = topoManager;
            _boxPreviewCreator = boxPreviewCreator;
            _filtersFactory = filtersFactory;
            _pointMovePlaneManager = pointMovePlaneManager;
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _viewModelManager = viewModelManager;
            _sketchPlaneManager = sketchPlaneManager;
            _undoRedoManager = undoRedoManager;
            _creaseManager = creaseManager;
            _multiLang = multiLang;
            _temporaryPointsStorage = temporaryPointsStorage;
            _viewNavigator = viewNavigator;
            _topoPointsCollector = topoPointsCollector;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns without changing anything when no vector is obtained (cancelled or failed pick),
        /// only refreshing the collected points.
        /// </summary>
        public void MoveTopoElements(UIApplication uiapp, IList<IHighlightElement> topoElements)
        {
            var vector = GetVectorProc(uiapp, topoElements);
            if (vector == null)
            {
                _topoPointsCollector.UpdatePoints();
                return;
            }

            // Crease lines are captured before the move so they can be translated afterwards to
            // find the moved creases.
            var lines = topoElements.OfType<EnvCrease>().Select(s => s.Line).ToList();
            var success = _topoManager.MoveHighlightedTopoElements(vector);

            // A failed move adds no undo entry and leaves highlighting untouched.
            if (!success) return;

            UpdatePreviewCreases();
            HighlightNewCreaseElements(lines, vector);
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Repeats copying for as long as the view model reports multiple-copy mode, each pass
        /// copying the result of the previous pass.
        /// </summary>
        public void CopyTopoPoints(UIApplication uiapp, IList<IHighlightElement> highlightedElements)
        {
            var isFirst = true;
            _lastPoints = highlightedElements;
            InitiateVariables(uiapp);

            do
            {
                // Only the first pass asks for a start point; later passes start from the last end
                // point. Example: picking (0,0,0) then (10,0,0) copies by (10,0,0). Picking
                // (15,0,0) next gives (5,0,0), applied to those copies, so the new ones sit at +15
                // in X from the originals.
                var vector = GetVectorCopy(isFirst);
                if (vector == null)
                {
                    _topoPointsCollector.UpdatePoints();
                    return;
                }
                // Replacing _lastPoints makes the next pass copy and preview the new copies rather
                // than the originals.
                _lastPoints = CopyElements(_lastPoints, vector);
                _undoRedoManager.AddToUndo();

                isFirst = false;
            }
            while (_viewModelManager.IsMultipleCopy());
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Translates the original crease lines by the move vector and asks the crease manager for
        /// creases lying on the results, so the moved creases can be reselected.
        /// </summary>
        private void HighlightNewCreaseElements(IList<Line> iniLines, XYZ vector)
        {
            using Transaction transaction = new Transaction(_doc);

            var transform = Transform.CreateTranslation(vector);
            var lines = iniLines.Select(s => s.CreateTransformed(transform)).OfType<Line>().ToList();
            var newCreases = _creaseManager.GetCreasesLyingOnLines(lines);

            transaction.Start("Select new Crease elements");
            // Keeps only the highlighted point elements; the old crease highlights are replaced by
            // the newly found creases.
            var temp = _highlightedTopoElementsManager.GetHighlightedElements().Where(x => x.Type.Equals(TopoHighlightedElementType.Point)).ToList();
            var newHlElements = temp.Concat(newCreases).ToList();
            _highlightedTopoElementsManager.SetHighlightedTopoElements(newHlElements);
            transaction.Commit();
        }

        private void UpdatePreviewCreases()
        {
            using Transaction transaction = new Transaction(_doc);

            transaction.Start("Delete previewCreases before new one");
            _creaseManager.UpdatePreviewCreases();
            transaction.Commit();
        }

        /// <summary>
        /// The preview and the picking share one transaction that is always rolled back, so only
        /// the returned vector survives.
        /// </summary>
        private XYZ GetVectorProc(UIApplication uiapp, IList<IHighlightElement> topoElements)
        {
            InitiateVariables(uiapp);

            using Transaction transaction = new Transaction(_doc);

            transaction.Start("Get vector transaction");
            CreatePreview(topoElements);
            var vector = GetVector();
            // The view state is saved before the rollback and restored after it, so the view the
            // user navigated to while picking is reapplied afterwards.
            _viewNavigator.Save(_uiDoc);
            transaction.RollBack();
            _viewNavigator.Restore();

            return vector;
        }

        private void ResetSketchManager()
        {
            using Transaction transaction = new Transaction(_doc);

            transaction.Start("Clear");
            _sketchPlaneManager.Reset();
            transaction.Commit();
        }

        /// <summary>
        /// Copies the points behind all given elements, adds them to the topography, highlights
        /// them together with matching creases, then recreates the copied creases.
        /// </summary>
        private IList<IHighlightElement> CopyElements(IList<IHighlightElement> highlightElements, XYZ vector)
        {
            // Distinct drops repeated entries so that a point reached through several elements is
            // copied once.
            var topoPoints = highlightElements.SelectMany(s => s.GetTopoPoints()).Distinct().ToList();
            var newPoints = GettransformedPoints(topoPoints, vector);
            _topoManager.AddTopoPointsToTopo(newPoints);

            var newHighlightElements = GetNewElementsToHighlight(newPoints, highlightElements, vector);
            HighlightNewElements(newHighlightElements);
            CreateNewCreases(highlightElements, vector);

            return newHighlightElements;
        }

        /// <summary>
        /// Builds the new highlight set: the copied points, plus the points of creases found on the
        /// translated crease lines, deduplicated, followed by those creases themselves.
        /// </summary>
        private IList<IHighlightElement> GetNewElementsToHighlight(List<ITopoPoint> newPoints, IList<IHighlightElement> highlightElements, XYZ vector)
        {
            var transform = Transform.CreateTranslation(vector);
            var newLines = highlightElements.OfType<EnvCrease>().Select(s => s.Line).Select(s => s.CreateTransformed(transform)).OfType<Line>().ToList();
            var newCreases = _creaseManager.GetCreasesLyingOnLines(newLines);
            var temp2 = newCreases.Cast<IHighlightElement>().SelectMany(s => s.GetTopoPoints()).ToList();
            var newHighlightElements = newPoints.Concat(temp2).Distinct().Concat(newCreases).ToList();

            return newHighlightElements;
        }

        /// <summary>
        /// Does nothing when there are no elements, or when none of them is a crease.
        /// </summary>
        private void CreateNewCreases(IList<IHighlightElement> highlightElements, XYZ vector)
        {
            if (!highlightElements.Any())
            {
                return;
            }

            var transform = Transform.CreateTranslation(vector);
            var lines = highlightElements.OfType<EnvCrease>().Select(s => s.Line).Select(s => s.CreateTransformed(transform)).OfType<Line>().ToList();
            if (!lines.Any())
            {
                return;
            }

            // Translated crease lines are inserted into the topography as creases, and then the
            // preview creases are rebuilt to match.
            _topoManager.InsertCurvesAsCreases(lines.Cast<Curve>().ToList(), true);
            UpdatePreviewCreases();
        }

        private void HighlightNewElements(IList<IHighlightElement> highlightElements)
        {
            using Transaction transaction = new Transaction(_doc);

            transaction.Start("Select new elements");
            _highlightedTopoElementsManager.SetHighlightedTopoElements(highlightElements);
            transaction.Commit();
        }

        /// <summary>
        /// Each point is translated by the vector inside a committed transaction; the new points
        /// are returned for insertion into the topography.
        /// </summary>
        private List<ITopoPoint> GettransformedPoints(IList<ITopoPoint> topoPoints, XYZ vector)
        {
            var transform = Transform.CreateTranslation(vector);

            using var transaction = new Transaction(_doc);

            transaction.Start("Create copy points");
            var result = topoPoints.Select(s => s.CreateTransformed(transform)).ToList();
            transaction.Commit();
            return result;
        }

        /// <summary>
        /// Works like GetVectorProc but previews _lastPoints. When isFirst is false, it reuses
        /// _lastPoint as the start, so only one pick is needed.
        /// </summary>
        private XYZ GetVectorCopy(bool isFirst)
        {
            using Transaction transaction = new Transaction(_doc);

            transaction.Start("Get vector transaction");
            CreatePreview(_lastPoints);
            var firstPoint = isFirst ? PickPoint(null, true, _multiLang.GetValue(MultiLangKey.TOPO_COPY_SELECT_START_POINT)) : _lastPoint;
            if (firstPoint == null)
            {
                return null;
            }

            _lastPoint = PickPoint(firstPoint, false, _multiLang.GetValue(MultiLangKey.TOPO_COPY_SELECT_FINISH_POINT));
            if (_lastPoint == null)
            {
                return null;
            }
            var vector = _lastPoint - firstPoint;
            _viewNavigator.Save(_uiDoc);
            transaction.RollBack();
            _viewNavigator.Restore();

            return vector;
        }

        /// <summary>
        /// Returns null if either pick yields no point. Otherwise it returns end minus start; for
        /// example, (2,3,0) to (5,3,1) gives (3,0,1).
        /// </summary>
        private XYZ GetVector()
        {
            var firstPoint = PickPoint(null, true, _multiLang.GetValue(MultiLangKey.TOPO_MOVE_SELECT_START_POINT));
            if (firstPoint == null)
            {
                return null;
            }

            var secondPoint = PickPoint(firstPoint, false, _multiLang.GetValue(MultiLangKey.TOPO_MOVE_SELECT_FINISH_POINT));
            if (secondPoint == null)
            {
                return null;
            }

            return secondPoint - firstPoint;
        }

        /// <summary>
        /// Sets the shared state read by Esc handling and the selection filter. The start pick uses
        /// the PointMover mode and the end pick uses CopyPreview.
        /// </summary>
        private XYZ PickPoint(XYZ firstPoint, bool isMovePreview, string text)
        {
            try
            {
                IoCContainer.CurrentState.EscSender = EscSender.PointMover;
                IoCContainer.CurrentState.SelectionMode = isMovePreview ? SelectionMode.PointMover : SelectionMode.CopyPreview;
                // The filter receives the first point and the move-plane manager, so the end pick
                // can be constrained relative to the start.
                var selectedRef = _uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                    _filtersFactory.GetTopoMovePointSelectionFilter(_uiDoc, firstPoint, _pointMovePlaneManager,
                        isMovePreview), text);
                IoCContainer.CurrentState.SelectionMode = SelectionMode.None;
                // The clicked point is projected onto the move plane along the active view
                // direction, so both picks lie on the same plane.
                return _pointMovePlaneManager.ProjectOnPlane(selectedRef.GlobalPoint, _uiDoc.ActiveGraphicalView.ViewDirection);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // On cancel, temporary mode is switched on only if the Esc sender was changed to
                // Stop during the pick.
                _temporaryPointsStorage.SetTemporaryMode(IoCContainer.CurrentState.EscSender.Equals(EscSender.Stop));
                return null;
            }
            catch (Exception)
            {
                // Any other failure also returns null, which callers treat the same as a cancelled
                // pick.
                return null;
            }
        }

        /// <summary>
        /// Both values come from the active UI document at call time, so later transactions work on
        /// the document the user is viewing.
        /// </summary>
        private void InitiateVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
        }

        private void CreatePreview(IList<IHighlightElement> topoElements)
        {
            _boxPreviewCreator.CreatePreview(_doc, topoElements);
            // Regenerating the document makes the preview geometry visible before the user starts
            // picking.
            _doc.Regenerate();
        }

        private void ResetPreview()
        {
            _boxPreviewCreator.Reset();
        }
        #endregion
    }
}

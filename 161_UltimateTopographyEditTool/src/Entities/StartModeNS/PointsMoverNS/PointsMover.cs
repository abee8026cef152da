/*
 * Lets the user move or copy highlighted topography points and creases by picking an anchor point
 * and a new position in the active view; their difference becomes the translation vector. Picking
 * happens inside a transaction that is rolled back, so the box preview built for picking never
 * stays in the model. The view state is saved before each rollback and restored after it. Moving
 * passes the vector to the topography manager, then refreshes crease previews, re-highlights the
 * shifted creases and records an undo step. Copying adds translated copies of the points and
 * creases, highlights them, and can repeat, each time starting from the last picked position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.PointMovePlaneManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    class PointsMover : IPointsMover
    {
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

        /// <summary>
        /// Set from the active document by InitiateVariables at the start of each public operation
        /// and shared by every helper below, so they must not run before it.
        /// </summary>
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Last picked new position; in a multiple copy it becomes the anchor of the next copy.
        /// </summary>
        private XYZ _lastPoint;
        /// <summary>
        /// Elements copied most recently, starting as the user's selection; each later copy
        /// translates these rather than the originals, so copies chain.
        /// </summary>
        private IList<IHighlightElement> _lastPoints;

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

        /// <summary>
        /// A null vector means a pick was cancelled or failed; then only the points collector is
        /// refreshed and nothing is moved or recorded for undo.
        /// </summary>
        public void MoveTopoElements(UIApplication uiapp, IList<IHighlightElement> topoElements)
        {
            var vector = GetVectorProc(uiapp, topoElements);

            if (vector == null)
            {
                _topoPointsCollector.UpdatePoints();
                return;
            }
            
            // Crease lines are read before the move so that their translated versions can be
            // matched to creases afterwards.
            var lines = topoElements.OfType<EnvCrease>().Select(s => s.Line).ToList();

            // If the manager reports failure, crease previews, highlights and undo history are
            // left as they are.
            if (!_topoManager.MoveHighlightedTopoElements(vector))
            {
                return;
            }

            // Crease previews are refreshed before creases on the shifted lines are looked up and
            // highlighted.
            UpdatePreviewCreases();
            HighlightNewCreaseElements(lines, vector);
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Translates each original crease line by the vector, asks the crease manager which
        /// creases lie on the results, and swaps every highlighted crease for those while keeping
        /// the other highlighted elements. Example: vector (2,0,0) turns a line from (0,0,0) to
        /// (1,0,0) into one from (2,0,0) to (3,0,0).
        /// </summary>
        private void HighlightNewCreaseElements(IList<Line> iniLines, XYZ vector)
        {
            using (var trs = new Transaction(_doc))
            {
                trs.Start("HighlightNewCreaseElements");

                IList<IHighlightElement> newCreases;
                var transform = Transform.CreateTranslation(vector);
                
                // OfType<Line> drops any transformed curve that is not a Line.
                var lines = iniLines
                    .Select(s=> s.CreateTransformed(transform))
                    .OfType<Line>()
                    .ToList();
                
                newCreases = _creaseManager.GetCreasesLyingOnLines(lines);

                // Null entries do not match the property pattern, so they pass this filter and
                // stay in the list.
                var newElementsToHighlight = _highlightedTopoElementsManager
                    .GetHighlightedElements()
                    .Where(x => x is not {Type: TopoHighlightedElementType.Creases})
                    .ToList()
                    .Concat(newCreases)
                    .ToList();

                _highlightedTopoElementsManager.SetHighlightedTopoElements(newElementsToHighlight);

                trs.Commit();
            }
        }

        private void UpdatePreviewCreases()
        {
            using (var trs = new Transaction(_doc))
            {
                trs.Start("UpdatePreviewCreases");
                _creaseManager.UpdatePreviewCreases();
                trs.Commit();
            }
        }

        /// <summary>
        /// The transaction only hosts the preview and the two picks; it is always rolled back, also
        /// when the vector is null. The view is saved before the rollback and restored after it, so
        /// the view state from picking is put back once the preview is gone.
        /// </summary>
        private XYZ GetVectorProc(UIApplication uiapp, IList<IHighlightElement> topoElements)
        {
            XYZ result = null;
            
            InitiateVariables(uiapp);

            using (var trs = new Transaction(_doc))
            {
                trs.Start("GetVectorProc");

                CreatePreview(topoElements);
                
                var vector = GetVector();
                _viewNavigator.Save(_uiDoc);
                
                trs.RollBack();
                
                _viewNavigator.Restore();

                result = vector;
            }

            return result;

        }

        /// <summary>
        /// Resets the sketch plane manager inside its own committed transaction.
        /// </summary>
        private void ResetSketchManager()
        {
            using (var trs = new Transaction(_doc))
            {
                trs.Start("UpdatePreviewCreases");
                _sketchPlaneManager.Reset();
                trs.Commit();
            }
        }

        /// <summary>
        /// Copies until a pick is cancelled or multiple copy is off. Example: anchor (0,0,0) and
        /// first pick (5,0,0) give vector (5,0,0); a second pick at (8,0,0) is measured from
        /// (5,0,0), so vector (3,0,0) is applied to the first copies, placing the second copies 8
        /// units from the originals.
        /// </summary>
        public void CopyTopoPoints(UIApplication uiapp, IList<IHighlightElement> highlightedElements)
        {
            var isFirst = true;
            
            _lastPoints = highlightedElements;
            InitiateVariables(uiapp);
            
            while (true)
            {
                var vector = GetVectorCopy(isFirst);

                if (vector == null)
                {
                    _topoPointsCollector.UpdatePoints();
                    return;
                }

                _lastPoints = CopyElements(_lastPoints, vector);

                // Each copy is a separate undo step.
                _undoRedoManager.AddToUndo();

                // The setting is read after every copy, so changing it during the loop takes
                // effect at the next iteration.
                if (!_viewModelManager.IsMultipleCopy())
                {
                    break;
                }

                isFirst = false;
            }
        }

        /// <summary>
        /// Only the first call asks for an anchor; later calls reuse _lastPoint. If either pick
        /// returns null, the method returns before the view is saved and before any explicit
        /// rollback or commit.
        /// </summary>
        private XYZ GetVectorCopy(bool isFirst)
        {
            using (var trs = new Transaction(_doc))
            {
                trs.Start("Temp");
                CreatePreview(_lastPoints);
                
                var anchorPoint = isFirst ? PickPoint(null, true, _multiLang.GetValue(MultiLangKey.SelectAnchorPoint)) : _lastPoint;

                if (anchorPoint == null)
                {
                    return null;
                }

                _lastPoint = PickPoint(anchorPoint, false, _multiLang.GetValue(MultiLangKey.SelectNewPosition));
                if (_lastPoint == null)
                {
                    return null;
                }

                var vector = _lastPoint - anchorPoint;
                _viewNavigator.Save(_uiDoc);
                
                trs.RollBack();
                
                _viewNavigator.Restore();
                return vector;
            }
        }

        /// <summary>
        /// Points shared by several elements, such as a crease end that is also selected as a
        /// point, are collapsed by Distinct (using the points' own equality) so each is copied
        /// once. The translated points are added to the topography before highlights are computed,
        /// and creases are inserted last.
        /// </summary>
        private IList<IHighlightElement> CopyElements(IList< IHighlightElement> highlightElements, XYZ vector)
        {
            var topoPoints = highlightElements
                .SelectMany(s => s.GetTopoPoints())
                .Distinct()
                .ToList();

            IList<IHighlightElement> newElementsToHighlight;

            var transformedPoints = GettransformedPoints(topoPoints, vector);

            _topoManager.AddTopoPointsToTopo(transformedPoints);
            newElementsToHighlight = GetNewElementsToHighlight(transformedPoints, highlightElements, vector);

            HighlightNewElements(newElementsToHighlight);

            CreateNewCreases(highlightElements, vector);
            return newElementsToHighlight;
        }

        /// <summary>
        /// Returns the new points plus the points of creases already lying on the translated crease
        /// lines, deduplicated together, followed by those crease elements. The crease elements are
        /// appended after Distinct, so they are not deduplicated.
        /// </summary>
        private IList<IHighlightElement> GetNewElementsToHighlight(
            List<ITopoPoint> newPoints,
            IList<IHighlightElement> highlightElements,
            XYZ vector)
        {

            var transform = Transform.CreateTranslation(vector);

            var lines = highlightElements.OfType<EnvCrease>()
                .Select(s => s.Line)
                .Select(s => s.CreateTransformed(transform))
                .OfType<Line>()
                .ToList();
            
            var creasesElements = _creaseManager.GetCreasesLyingOnLines(lines);

            var creasesPoints = creasesElements
                .SelectMany(s => s.GetTopoPoints())
                .ToList();

            var items = newPoints
                .Concat( creasesPoints)
                .Distinct()
                .Concat(creasesElements)
                .ToList();
            
            return items;
        }

        /// <summary>
        /// Translates the crease lines of the copied elements and inserts them as creases; if none
        /// of the elements is a crease, nothing is inserted and previews are not refreshed.
        /// </summary>
        private void CreateNewCreases(IList<IHighlightElement> highlightElements, XYZ vector)
        {
            var transform = Transform.CreateTranslation(vector);
            var lines = highlightElements.OfType<EnvCrease>()
                .Select(s => s.Line.CreateTransformed(transform))
                .OfType<Line>()
                .ToList();

            if (!lines.Any())
            {
                return;
            }

            _topoManager.InsertCurvesAsCreases(lines.Cast<Curve>().ToList(), false);
            
            UpdatePreviewCreases();
        }

        private void HighlightNewElements(IList<IHighlightElement> highlightElements)
        {
            using (var trs = new Transaction(_doc))
            {
                trs.Start("HighlightNewElements");
                _highlightedTopoElementsManager.SetHighlightedTopoElements(highlightElements);
                trs.Commit();
            }
        }

        /// <summary>
        /// Builds a translated copy of each point in input order inside a committed transaction.
        /// </summary>
        private List<ITopoPoint> GettransformedPoints(IList<ITopoPoint> topoPoints, XYZ vector)
        {
            var transform = Transform.CreateTranslation(vector);

            using (var trs = new Transaction(_doc))
            {
                trs.Start("GettransformedNodePoints");

                var res = topoPoints
                    .Select(s => s.CreateTransformed(transform))
                    .ToList();

                trs.Commit();

                return res;
            }
        }

        private XYZ GetVector()
        {
            var firstPoint = PickPoint(null, true, _multiLang.GetValue(MultiLangKey.SelectAnchorPoint));

            if (firstPoint == null)
            {
                return null;
            }

            var secondPoint = PickPoint(firstPoint, false, _multiLang.GetValue(MultiLangKey.SelectNewPosition));

            if (secondPoint == null)
            {
                return null;
            }

            return secondPoint - firstPoint;
        }

        /// <summary>
        /// Returns the picked point projected onto the move plane along the view direction, or null
        /// if picking throws for any reason, including a cancelled pick. isMovePreview selects the
        /// selection mode and is passed to the filter along with firstPoint, which is null for an
        /// anchor pick.
        /// </summary>
        private XYZ PickPoint(XYZ firstPoint, bool isMovePreview, string text)
        {
            // The previous selection mode is restored in finally, so it comes back on success and
            // on failure alike.
            var current = IoCContainer.CurrentState.SelectionMode;
                
            try
            {
                IoCContainer.CurrentState.EscSender = EscSender.None;
                IoCContainer.CurrentState.SelectionMode =
                    isMovePreview? SelectionMode.AdditionalSelectionPoint : SelectionMode.MultiplePoints;

                _temporaryPointsStorage.SetTemporaryMode(true);
                
                // Temporary mode is on only while the pick is pending; it is switched off again
                // after a successful pick.
                var selection = _uiDoc.Selection.PickObject(
                    ObjectType.Element,
                    _filtersFactory.GetTopoMovePointSelectionFilter(_uiDoc, firstPoint, _pointMovePlaneManager, isMovePreview),
                    text);
                
                _temporaryPointsStorage.SetTemporaryMode(false);

                // Projecting along the view direction lets a click anywhere in the view map to a
                // point on the move plane.
                var point = _pointMovePlaneManager.ProjectOnPlane(
                    selection.GlobalPoint,
                    _uiDoc.ActiveGraphicalView.ViewDirection);

                return point;
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                IoCContainer.CurrentState.SelectionMode = current;
            }

            return null;
        }

        private void InitiateVariables(UIApplication uiApplication)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
        }

        /// <summary>
        /// Regenerates the document so that the preview geometry exists before the user starts
        /// picking.
        /// </summary>
        private void CreatePreview(IList<IHighlightElement> topoElements)
        {
            _boxPreviewCreator.CreatePreview(_doc, topoElements);
            _doc.Regenerate();
        }

        private void ResetPreview()
        {
            _boxPreviewCreator.Reset();
        }
    }
}

/*
 * Moves the points of the highlighted topography elements by dragging with the mouse. Start sets
 * up state and makes a copy of the topography element. It then runs an interactive point pick
 * inside a transaction that is rolled back, and if the pick is not cancelled it applies the total
 * displacement to the real topography, rebases creases and records an undo step. During the pick,
 * the selection filter's PositionChanged events move the copy step by step and redraw the views. A
 * one-shot timer polls the left mouse button and simulates a click once the button is up;
 * _firstPoint and _currentPoints carry the drag state between events under _lockObject.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS
{
    internal partial class MoveByMouseProvider : IMoveByMouseProvider
    {
        /// <summary>
        /// Win32 virtual-key code of the left mouse button, passed to GetAsyncKeyState.
        /// </summary>
        public static int VK_LBUTTON = 0x01;
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly ITopoManager _topoManager;
        private readonly ICurrentState _currentState;
        private readonly IFiltersFactory _filtersFactory;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly IDirectContextVisualisator _directContextVisualisator;
        private readonly ICreaseManager _creaseManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly IClickSimulator _clickSimulator;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly IVisualisationManager _visualisationManager;

        private UIApplication _uiApp;
        private Document _doc;
        private Autodesk.Revit.UI.Selection.Selection _selection;
        /// <summary>
        /// Guards _firstPoint and _currentPoints between PositionChanged handlers and the read of
        /// the final position after PickObject returns.
        /// </summary>
        private object _lockObject = new();

        /// <summary>
        /// Current positions of the dragged points in the copy; each accepted event passes them to
        /// the copy and then shifts them by the same vector, so they keep following the moved
        /// points.
        /// </summary>
        private List<XYZ> _currentPoints;
        /// <summary>
        /// Starts as the pick's first point and becomes the last accepted plane position, so each
        /// event moves only by the difference since the previous one.
        /// </summary>
        private XYZ _firstPoint;

        /// <summary>
        /// Working copy that the preview moves; the real element changes only in MovePoints after
        /// the pick, and Start clears this in its finally block.
        /// </summary>
        private TriangulationTopoElement _copiedElem;

        private bool _isLeftMouseUp;
        private bool _isFinish;

        public MoveByMouseProvider(IHighlightedTopoElementsManager highlightedTopoElementsManager,
                                   ITopoManager topoManager,
                                   ICurrentState currentState,
                                   IFiltersFactory filtersFactory,
                                   ISketchPlaneManager sketchPlaneManager,
                                   IDirectContextVisualisator directContextVisualisator,
                                   ICreaseManager creaseManager,
                                   IUndoRedoManager undoRedoManager,
                                   IViewNavigator viewNavigator,
                                   IClickSimulator clickSimulator,
                                   ITemporaryPointsStorage temporaryPointsStorage,
                                   IVisualisationManager visualisationManager)
        {
            _highlightedTopoElementsManager = highlightedTopoElementsManager;
            _topoManager = topoManager;
            _currentState = currentState;
            _filtersFactory = filtersFactory;
            _sketchPlaneManager = sketchPlaneManager;
            _directContextVisualisator = directContextVisualisator;
            _creaseManager = creaseManager;
            _undoRedoManager = undoRedoManager;
            _viewNavigator = viewNavigator;
            _clickSimulator = clickSimulator;
            _temporaryPointsStorage = temporaryPointsStorage;
            _visualisationManager = visualisationManager;
        }

        public void Start(UIApplication uiApplication, XYZ firstPoint)
        {
            try
            {
                Init(uiApplication);

                // Recorded before the preview, because a cancelled drag reloads creases from the
                // document only when some existed.
                var oldCreases = _topoManager.GetEnvCreases().Any();
                var pointsToMove = GetTopoPoints();

                int solution;
                var transPoint = StartPreviewMovingWithTrans(firstPoint, pointsToMove);
                if (transPoint != null)
                {
                    solution = 1;
                }
                else
                {
                    solution = 0;
                }

                if (solution == 0)
                {
                    if (oldCreases)
                    {
                        // The preview rebased creases inside the rolled-back transaction, so the
                        // crease manager is reloaded from the document as it now stands.
                        ResetCreaseFromDocument();
                    }

                    return;
                }
                else
                {
                    // firstPoint is the original pick point while transPoint is the last position
                    // reached, so this is the total displacement: a pick at (0,0,0) followed by
                    // events at (1,0,0) and then (3,0,0) gives (3,0,0).
                    MovePoints(pointsToMove, transPoint - firstPoint);
                }
            }
            finally
            {
                _copiedElem = null;
            }
        }
        private void ResetCreaseFromDocument()
        {
            using var transaction = new Transaction(_doc);

            transaction.Start(nameof(ResetCreaseFromDocument));

            _creaseManager.ResetFromDocument();

            transaction.Commit();
        }

        private void MovePoints(IList<ITopoPoint> topoPoints, XYZ vector)
        {
            // The topo manager moves the points before the transaction opens; the transaction then
            // only rebases creases on the updated environment creases, after which the crease
            // manager reloads from the committed document and an undo step is recorded.
            _topoManager.MovePoints(topoPoints, vector);

            using (var transaction = new Transaction(_doc))
            {
                transaction.Start(nameof(MovePoints));

                _creaseManager.RebaseCreases(_topoManager.GetEnvCreases());

                transaction.Commit();

                _creaseManager.ResetFromDocument();
            }

            _undoRedoManager.AddToUndo();
        }

        private IList<ITopoPoint> GetTopoPoints()
        {
            var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();

            // Distinct drops points shared by several highlighted elements so none is moved twice;
            // it relies on ITopoPoint's own equality.
            return highlightedElements.SelectMany(s => s.GetTopoPoints()).Distinct().ToList();
        }
        private XYZ StartPreviewMovingWithTrans(XYZ firstPoint, IList<ITopoPoint> topoPoints)
        {
            using (var transaction = new Transaction(_doc))
            {
                // Temporary mode is switched on before the transaction and off after the rollback,
                // and the points stored in that mode are removed once it ends.
                _temporaryPointsStorage.SetTemporaryMode(true);

                transaction.Start(nameof(StartPreviewMovingWithTrans));

                var endPoint = StartPreviewMoving(firstPoint, topoPoints);

                // The view state is saved before the rollback and restored after it, so the view
                // after rollback matches the one shown when the drag ended.
                _viewNavigator.Save(_uiApp.ActiveUIDocument);
                transaction.RollBack();
                _viewNavigator.Restore();

                _temporaryPointsStorage.SetTemporaryMode(false);
                _temporaryPointsStorage.RemoveTemporaryPoints();

                return endPoint;
            }
        }

        /// <summary>
        /// Drags the copy with the mouse: a point pick whose filter reports each position moves
        /// the copy; the timer ends the pick when the button is released. Returns the last
        /// position reached, or null when the pick is cancelled.
        /// </summary>
        private XYZ StartPreviewMoving(XYZ firstPoint, IList<ITopoPoint> topoPoints)
        {
            _firstPoint = firstPoint;
            // Coordinates are copied out of the topo points so the drag can advance them without
            // touching the originals.
            _currentPoints = topoPoints.Select(s => s.XYZPoint).ToList();
            var filter = _filtersFactory.GetMoveByMouseSelectionFiler(_uiApp.ActiveUIDocument);
            filter.PositionChanged += PositionChanged;
            StartTimer();
            try
            {
                // Blocks until the pick completes, either by the user or by the timer's simulated
                // click; positions arrive meanwhile through PositionChanged.
                _selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, filter);
                lock (_lockObject)
                {
                    return _firstPoint;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A cancelled pick returns null, which Start treats as no move.
                return null;
            }
            finally
            {
                // Detached in every case so the handler does not stay attached to the filter after
                // the pick.
                filter.PositionChanged -= PositionChanged;
            }
        }

        private void StartTimer()
        {
            System.Timers.Timer aTimer = new System.Timers.Timer();

            aTimer.Elapsed += OnTimerElapsed;
            // One-shot at 200 ms; OnTimerElapsed starts a fresh timer while the button is held,
            // which gives a polling loop that stops once the button is released.
            aTimer.AutoReset = false;
            aTimer.Interval = 200;

            aTimer.Start();
        }

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);
        public static bool IsLeftMouseButtonPressed()
        {
            short state = GetAsyncKeyState(VK_LBUTTON);
            // The high bit (0x8000) means the key is down now, and the low bit (0x0001) means it
            // was pressed since the previous call; either one counts as pressed. A negative short
            // is sign-extended but keeps both bits.
            return (state & 0x8001) != 0;
        }
        private void OnLeftMouseUp()
        {
            _isLeftMouseUp = true;
        }
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (IsLeftMouseButtonPressed())
            {
                StartTimer();
                return;
            }
            // Push and then drop, in that order, make one full click while the pick is still
            // waiting.
            _clickSimulator.SimulatePush();
            _clickSimulator.SimulateDrop();
        }

        private void PositionChanged(XYZ newPosition)
        {
            lock (_lockObject)
            {
                // The picked position is projected along the view direction onto the sketch plane;
                // positions whose ray misses the plane are ignored.
                if (_sketchPlaneManager.IntersectRayWithPlane(newPosition,
                                                      _uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection) is not XYZ result)
                {
                    return;
                }

                var moveVector = result - _firstPoint;

                // Moves shorter than 1e-6 are skipped, which avoids a regenerate and a view update
                // that would show no visible change.
                if (moveVector.GetLength() < 1e-6)
                {
                    return;
                }

                // Only the step since the last event is applied, because the copy already holds
                // every earlier step.
                _copiedElem.MovePoints(_currentPoints.Select(s => new TopoPoint(_doc, s, false)).Cast<ITopoPoint>().ToList(), moveVector);

                _creaseManager.RebaseCreases(_copiedElem.GetCreases());

                // Regenerate followed by UpdateAllOpenViews shows the moved copy and its creases
                // while the pick is still running.
                _doc.Regenerate();

                _uiApp.ActiveUIDocument.UpdateAllOpenViews();


                // Example: points at (0,0,0) and (1,0,0) with a step of (2,0,0) become (2,0,0) and
                // (3,0,0), which is where the copy now holds them.
                _currentPoints = _currentPoints.Select(s => s + moveVector).ToList();

                _firstPoint = result;
            }
        }

        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _doc = uiApplication.ActiveUIDocument.Document;
            _selection = uiApplication.ActiveUIDocument.Selection;
            _isFinish = false;
            // The preview works on a copy with UpdatePointsInGeneral turned off; the cast expects
            // the current topo element to be a TriangulationTopoElement.
            _copiedElem = (_topoManager.GetTopoElement() as TriangulationTopoElement).Copy() as TriangulationTopoElement;
            _copiedElem.UpdatePointsInGeneral = false;
            _isLeftMouseUp = false;
            // Planes buffer data is blocked and edges are forced on for the duration of the drag.
            _visualisationManager.BlockData(BufferType.Planes, true);
            _visualisationManager.SetForceShowEdges(true);
        }
    }
}

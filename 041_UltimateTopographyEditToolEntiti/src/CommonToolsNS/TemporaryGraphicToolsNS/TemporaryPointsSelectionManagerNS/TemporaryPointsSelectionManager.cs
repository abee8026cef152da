/*
 * Pre-highlights the temporary topography points and creases that lie under the mouse in a Revit
 * view while a rectangle pick is running. Register sizes a grid of 50-pixel screen cells.
 * PrepareSelection projects every filtered point and crease to screen pixels and files each one
 * into the cells it touches. The mouse-hook callbacks then search the cursor's cell and its
 * neighbours for the nearest element, or collect every point inside a dragged rectangle, and the
 * Tab hook cycles through nearby candidates. Crease highlight changes are only recorded here,
 * followed by an Esc key press. StartSelection blocks on the pick, merges the results and calls
 * Finish.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ScreenManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.SimpleKeyboardHookNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsMouseHookNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.ViewWasRenderedManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using Line = Autodesk.Revit.DB.Line;
using Point = System.Drawing.Point;
using View = Autodesk.Revit.DB.View;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    /// <summary>
    /// Register must run before PrepareSelection because it sizes _cellsArray. RegisterHooks must
    /// run before any session that has ActivateHooks set.
    /// </summary>
    internal class TemporaryPointsSelectionManager : ITemporaryPointsSelectionManager
    {
        private readonly IViewOrientationChangedManager _viewOrientationChangedManager;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        private readonly ITemporaryPointsMouseHook _temporaryPointsMouseHook;
        private readonly IFiltersFactory _filtersFactory;
        private readonly ICreaseManager _creaseManager;
        private readonly IPressKey _pressKey;
        private readonly ICurrentState _currentState;
        private readonly IMarkStorage _markStorage;
        private readonly ISketchPlaneManager _sketchPlaneManager;
        private readonly ICoordinateTransformer _coordinateTransformer;
        private readonly ISelectionManager _selectionManager;
        private readonly IScreenManager _screenManager;
        private readonly IHighlightActionManager _highlightActionManager;
        private readonly IBoundingBoxIntersector _boundingBoxIntersector;
        /// <summary>
        /// The points that passed the settings filter in PrepareSelection. Finish sets this to
        /// null, so a recalculation needs a new PrepareSelection first.
        /// </summary>
        private IList<TemporaryGraphicTopoPoint> _allTemporaryPoints;
        /// <summary>
        /// Number of whole cells across the common screen rectangle. A 1920-pixel width gives 1920
        /// / 50 = 38 columns, so the last 20 pixels belong to no cell.
        /// </summary>
        private int _widthDimension;
        private int _heightDimension;
        private const int CellSize = 50;
        /// <summary>
        /// Indexed [row, column]. Each cell holds the points and creases whose screen positions
        /// fall in that 50×50 pixel square.
        /// </summary>
        private TemporaryPointsCell[,] _cellsArray;
        /// <summary>
        /// Set by a hook handler while it reads or rebuilds the grid. StartSelection spins on it
        /// before it reads the results.
        /// </summary>
        private volatile bool _isCalculating;
        /// <summary>
        /// Once set under _calculationLock, new hook callbacks return at once, so the results
        /// cannot change while StartSelection collects them.
        /// </summary>
        private volatile bool _isWaitingCalculation;
        private readonly object _calculationLock = new object();
        private IList<TemporaryGraphicTopoPoint> _prehighlightedRectangularPoints;
        private IList<EnvCrease> _allCreases;
        /// <summary>
        /// The single element nearest the cursor that is currently pre-highlighted. It is distinct
        /// from the rectangle set in _prehighlightedRectangularPoints.
        /// </summary>
        private IHighlightElement _prehighlightedElement;
        /// <summary>
        /// Crease waiting to be pre-highlighted by the caller after the Esc is sent. It is read
        /// back through GetElementsToChangePrehighlight.
        /// </summary>
        private IHighlightElement _elementToPrehighlightAfter;
        /// <summary>
        /// Crease whose pre-highlight the caller should remove after the Esc is sent.
        /// </summary>
        private IHighlightElement _elementToRemovePreHighlightAfter;
        /// <summary>
        /// Set by the highlight helpers whenever a crease is involved. The handlers' finally blocks
        /// check it and send Esc.
        /// </summary>
        private bool _needToSendEsc;
        private KeyboardHook _keyboardHook;
        private TemporaryPointsCell _currentCell;
        /// <summary>
        /// Candidates near the cursor, ordered by ascending screen distance. Tab walks through them
        /// using _orderedSetPosition.
        /// </summary>
        private IList<IHighlightElement> _lastOrderedSetOfElements;
        private Point? _lastPoint;
        private int _orderedSetPosition;
        private TemporaryPointsCell _lastCellForDirectShape;
        private IList<TemporaryGraphicTopoPoint> _lastPointsForDirectShape;
        private Document _doc;
        private UIDocument _uiDoc;
        private XYZ _firstPointOnPlane;
        private UIView _activeUiView;
        private int _leftScreenBorder;
        private int _topScreenBorder;
        /// <summary>
        /// Window rectangle the grid was last built for. The handlers compare it with the live
        /// rectangle and rebuild the grid when the view was resized or moved. Null forces a
        /// rebuild.
        /// </summary>
        private Rectangle _lastRectangleForPointsCalculation;
        /// <summary>
        /// Corners of the rectangle dragged most recently. GetElementsThrowSolidIntersector reuses
        /// them when the highlight action is Decline.
        /// </summary>
        private Point? _pushRectanglePosition;
        private Point? _secondRectanglePosition;

        public TemporaryPointsSelectionManager
        (
            IViewOrientationChangedManager viewOrientationChangedManager,
            ITemporaryPointsStorage temporaryPointsStorage,
            ITemporaryPointsMouseHook temporaryPointsMouseHook,
            IFiltersFactory filtersFactory,
            ICreaseManager creaseManager,
            IPressKey pressKey,
            ICurrentState currentState,
            IMarkStorage markStorage,
            ISketchPlaneManager sketchPlaneManager,
            ICoordinateTransformer coordinateTransformer,
            ISelectionManager selectionManager,
            IScreenManager screenManager,
            IHighlightActionManager highlightActionManager,
            IBoundingBoxIntersector boundingBoxIntersector
        )
        {
            _viewOrientationChangedManager = viewOrientationChangedManager;
            _temporaryPointsStorage = temporaryPointsStorage;
            _temporaryPointsMouseHook = temporaryPointsMouseHook;
            _filtersFactory = filtersFactory;
            _creaseManager = creaseManager;
            _pressKey = pressKey;
            _currentState = currentState;
            _markStorage = markStorage;
            _sketchPlaneManager = sketchPlaneManager;
            _coordinateTransformer = coordinateTransformer;
            _selectionManager = selectionManager;
            _screenManager = screenManager;
            _highlightActionManager = highlightActionManager;
            _boundingBoxIntersector = boundingBoxIntersector;
        }

        /// <summary>
        /// The first item is the crease to un-pre-highlight and the second is the crease to
        /// pre-highlight. Either can be null, and OnMove clears both on each new cursor position.
        /// </summary>
        public (IHighlightElement elementToRemovePreHighlight, IHighlightElement elementToRemoveBePreHighlighted) GetElementsToChangePrehighlight()
        {
            return (_elementToRemovePreHighlightAfter, _elementToPrehighlightAfter);
        }

        /// <summary>
        /// The grid dimensions use integer division, so a partial cell at the right or bottom edge
        /// is dropped. Resetting _lastRectangleForPointsCalculation makes the first mouse move
        /// rebuild the grid.
        /// </summary>
        public void Register(UIControlledApplication uiApplication)
        {
            _viewOrientationChangedManager.Register();
            var rect = _screenManager.GetCommonRectangle();
            _widthDimension = rect.Width / CellSize;
            _heightDimension = rect.Height / CellSize;
            _viewOrientationChangedManager.ViewOrientationChanged += RecalculatePointsAndCreasesPositions;
            _topScreenBorder = rect.Top;
            _cellsArray = new TemporaryPointsCell[_heightDimension, _widthDimension];
            _leftScreenBorder = rect.Left;
            _lastRectangleForPointsCalculation = null;
        }

        /// <summary>
        /// Fires when the mouse rests in one spot. It acts only if an element is both stored and
        /// actually highlighted, and if a plane point can be found. The plane point is kept for
        /// GetFirstPointOnPlaneForMovePressedButton.
        /// </summary>
        private void OnMouseLongPressedInOnePosition()
        {
            if (_prehighlightedElement == null || !_prehighlightedElement.IsHighlighted)
                return;
            _firstPointOnPlane = GetFirstPointOnPlane();
            if (_firstPointOnPlane == null)
                return;
            _currentState.PostAction = PostAction.SendFakeMouseMove;
            _pressKey.Esc();
        }

        /// <summary>
        /// Returns null for any element that is neither a topo point nor a crease, which makes the
        /// long-press handler do nothing.
        /// </summary>
        private XYZ GetFirstPointOnPlane()
        {
            if (_prehighlightedElement is ITopoPoint topoPoint)
            {
                return GetFirstPointOnPlaneForTopoPoint(topoPoint);
            }
            if (_prehighlightedElement is EnvCrease envCrease)
            {
                return GetFirstPointOnPlaneForEnvCrease(envCrease);
            }
            return null;
        }

        /// <summary>
        /// The crease's screen line is null when its ends project to within 5 pixels of each other,
        /// and then no plane point is produced. Otherwise the cursor is snapped onto the line in
        /// pixel space. That pixel is turned into a Revit ray and intersected with the sketch plane
        /// along the view direction.
        /// </summary>
        private XYZ GetFirstPointOnPlaneForEnvCrease(EnvCrease envCrease)
        {
            var line = envCrease.GetScreenLine();
            if (line == null)
                return null;
            var mousePosition = Cursor.Position;
            // Screen pixels are stored in an XYZ with Z = 0 so the Revit Line projection can work
            // in pixel space.
            var endOnLine = line.Project(new XYZ(mousePosition.X, mousePosition.Y, 0)).XYZPoint;
            var ray = _coordinateTransformer.FromScreenToRevit(_activeUiView, _uiDoc.ActiveGraphicalView, endOnLine.X, endOnLine.Y);
            return _sketchPlaneManager.IntersectRayWithPlane(ray, _uiDoc.ActiveGraphicalView.ViewDirection);
        }

        private XYZ GetFirstPointOnPlaneForTopoPoint(ITopoPoint topoPoint)
        {
            return _sketchPlaneManager.IntersectRayWithPlane(topoPoint.XYZPoint, _uiDoc.ActiveGraphicalView.ViewDirection);
        }

        /// <summary>
        /// Tab advances through the candidates found by the last OnMove. The finally block sends
        /// Esc when ProccedNewPrehighlight moved the highlight onto or off a crease, including when
        /// an early return was taken.
        /// </summary>
        private void OnTabPressed()
        {
            IHighlightElement elementForPrehighlight = null;
            try
            {
                _needToSendEsc = false;
                if (_prehighlightedElement == null)
                    return;
                // A crease that is the only candidate cannot be cycled away from, so Esc is sent
                // straight away instead.
                if (_prehighlightedElement is EnvCrease && _lastOrderedSetOfElements.Count == 1)
                {
                    _currentState.PostAction = PostAction.SendFakeMouseMove;
                    _pressKey.Esc();
                    return;
                }
                _orderedSetPosition = GetNextPosition(_orderedSetPosition, _lastOrderedSetOfElements.Count);
                elementForPrehighlight = _lastOrderedSetOfElements.Any() ? _lastOrderedSetOfElements[_orderedSetPosition] : null;
                ProccedNewPrehighlight(elementForPrehighlight);
            }
            finally
            {
                if (_needToSendEsc)
                {
                    _currentState.PostAction = PostAction.SendFakeMouseMove;
                    _pressKey.Esc();
                }
            }
        }

        /// <summary>
        /// Wraps around to the start. With count 3, position 2 gives 0. With count 0, it gives 0
        /// and the caller then finds no element.
        /// </summary>
        private int GetNextPosition(int orderedSetPosition, int count)
        {
            if (orderedSetPosition + 1 < count)
                return orderedSetPosition + 1;
            return 0;
        }

        /// <summary>
        /// Unlike UnregisterHooks, this also detaches the event handlers, so the hooks can no
        /// longer call back into this instance.
        /// </summary>
        public void Unregister()
        {
            _temporaryPointsMouseHook?.Deactivate();
            _temporaryPointsMouseHook?.Unregister();
            if (_temporaryPointsMouseHook != null)
            {
                _temporaryPointsMouseHook.MoveRectangle -= OnMoveRectangle;
                _temporaryPointsMouseHook.Move -= OnMove;
                _temporaryPointsMouseHook.MouseLongPressedInOnePosition -= OnMouseLongPressedInOnePosition;
            }
            if (_keyboardHook != null)
            {
                _keyboardHook.Disactivate();
                _keyboardHook.Unregister();
                _keyboardHook.ButtonPressedAndReleased -= OnTabPressed;
            }
        }

        /// <summary>
        /// Both hooks are created or registered in a deactivated state. They only start reacting
        /// when PrepareSelection activates them for a session with ActivateHooks set.
        /// </summary>
        public void RegisterHooks(UIApplication uiApplication)
        {
            _temporaryPointsMouseHook.Register(uiApplication.MainWindowHandle);
            _keyboardHook = new KeyboardHook(new List<KeyboardHookButtons> { KeyboardHookButtons.Tab }, uiApplication.MainWindowHandle.ToInt64());
            _keyboardHook.Disactivate();
            _temporaryPointsMouseHook.Move += OnMove;
            _temporaryPointsMouseHook.MoveRectangle += OnMoveRectangle;
            _temporaryPointsMouseHook.Deactivate();
            _temporaryPointsMouseHook.MouseLongPressedInOnePosition += OnMouseLongPressedInOnePosition;
            _keyboardHook.ButtonPressedAndReleased += OnTabPressed;
            _keyboardHook.Register();
        }

        /// <summary>
        /// Called while the rectangle is dragged. The single nearest-element highlight is cleared.
        /// Only the points that entered or left the rectangle since the last call change their
        /// pre-highlight, so unchanged points are not redrawn.
        /// </summary>
        private void OnMoveRectangle(Point? pushPosition, Point? currentPosition)
        {
            lock (_calculationLock)
            {
                // Once StartSelection is collecting results, further drags are ignored so the
                // final set stays fixed.
                if (_isWaitingCalculation)
                    return;

                _isCalculating = true;
            }
            _pushRectanglePosition = pushPosition;
            _secondRectanglePosition = currentPosition;
            try
            {
                _isCalculating = true;

                // A resized or moved view makes the cached pixel positions stale, so the grid is
                // rebuilt before the search.
                if (!WindowRectangleSame(_activeUiView.GetWindowRectangle(), _lastRectangleForPointsCalculation))
                {
                    RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(_doc, _activeUiView));
                }

                UnhighlightCurrentPrehighlightedElement();

                _prehighlightedElement = null;
                _currentCell = null;

                var pointsInArea = CollectPointsInArea(pushPosition, currentPosition);

                // Except compares the new set with the previous one. If a point is dragged from
                // inside to outside, it is un-pre-highlighted in the second loop.
                foreach (var point in pointsInArea.Except(_prehighlightedRectangularPoints).ToList())
                    point.PreHighlight();
                foreach (var point in _prehighlightedRectangularPoints.Except(pointsInArea).ToList())
                    point.RemovePreHighlight();
                _prehighlightedRectangularPoints = pointsInArea;
            }
            finally
            {
                _isCalculating = false;
            }
        }

        private void ClearRectangularPrehighlight()
        {
            foreach (var preHighlightedPoint in _prehighlightedRectangularPoints)
                preHighlightedPoint.RemovePreHighlight();
            _prehighlightedRectangularPoints.Clear();
        }

        /// <summary>
        /// Both corners are needed. If either is null the result is empty, which clears all
        /// rectangle highlights in OnMoveRectangle.
        /// </summary>
        private IList<TemporaryGraphicTopoPoint> CollectPointsInArea(Point? currentPosition, Point? pushPosition)
        {
            if (!currentPosition.HasValue || !pushPosition.HasValue)
                return new List<TemporaryGraphicTopoPoint>();
            var totalList = new List<TemporaryGraphicTopoPoint>();
            var minX = Math.Min(currentPosition.Value.X, pushPosition.Value.X);
            var minY = Math.Min(currentPosition.Value.Y, pushPosition.Value.Y);
            var maxX = Math.Max(currentPosition.Value.X, pushPosition.Value.X);
            var maxY = Math.Max(currentPosition.Value.Y, pushPosition.Value.Y);
            // Corners are turned into cell ranges and clamped to the grid. A rectangle that runs
            // off-screen still scans the edge cells. Points in those cells are then filtered by
            // their exact pixel position.
            var columnStart = (int)(minX - _leftScreenBorder) / CellSize;
            var rowStart = (int)(minY - _topScreenBorder) / CellSize;
            var columnFin = (int)(maxX - _leftScreenBorder) / CellSize;
            var rowFin = (int)(maxY - _topScreenBorder) / CellSize;
            columnStart = AdjustRowIndex(columnStart);
            columnFin = AdjustRowIndex(columnFin);
            rowFin = AdjustColumnIndex(rowFin);
            rowStart = AdjustColumnIndex(rowStart);
            // For a drag from (120,80) to (260,210) with borders at 0, rows 1..4 and columns 2..5
            // are scanned. Only points with X in 120..260 and Y in 80..210 are kept.
            for (var i = rowStart; i <= rowFin; i++)
            {
                for (var j = columnStart; j <= columnFin; j++)
                {
                    var groupedByDistancePoints = _cellsArray[i, j].HighlightElements.OfType<TemporaryGraphicTopoPoint>();
                    var listWithGraphicPoints = groupedByDistancePoints.Where(x => 
                        IsPointInside(x.ScreenPoint, minY, maxY, minX, maxX)).ToList();
                    totalList.AddRange(listWithGraphicPoints);
                }
            }
            return totalList;
        }

        /// <summary>
        /// Bounds are inclusive, so a point exactly on the rectangle edge counts as inside. A point
        /// with no screen position never counts.
        /// </summary>
        private bool IsPointInside(Point? argPoint, int startHeight, int finHeight, int startWidth, int finWidth)
        {
            if (!argPoint.HasValue)
                return false;
            var point = argPoint.Value;
            if (point.X <= finWidth && 
                point.X >= startWidth &&
                point.Y >= startHeight && 
                point.Y <= finHeight)
                return true;
            return false;
        }

        /// <summary>
        /// Clamps a row index into 0.._heightDimension-1.
        /// </summary>
        private int AdjustColumnIndex(int startWidth)
        {
            if (startWidth < 0)
                return 0;
            if (startWidth > _heightDimension - 1)
                return _heightDimension - 1;
            return startWidth;
        }

        /// <summary>
        /// Clamps a column index into 0.._widthDimension-1.
        /// </summary>
        private int AdjustRowIndex(int startWidth)
        {
            if (startWidth < 0)
                return 0;
            if (startWidth > _widthDimension - 1)
                return _widthDimension - 1;
            return startWidth;
        }

        /// <summary>
        /// Called on every hook mouse move. It finds the elements within 50 pixels of the cursor,
        /// pre-highlights the nearest one, and resets the Tab order to it. Any rectangle highlight
        /// is cleared first.
        /// </summary>
        private void OnMove(Point? point)
        {
            IHighlightElement elementForPrehighlight = null;
            // Checking _isWaitingCalculation and setting _isCalculating under the same lock as
            // StartSelection guarantees one thing: any handler that got past this check is seen by
            // StartSelection's spin-wait.
            lock (_calculationLock)
            {
                if (_isWaitingCalculation)
                    return;

                _isCalculating = true;
            }
            try
            {
                if (!WindowRectangleSame(_activeUiView.GetWindowRectangle(), _lastRectangleForPointsCalculation))
                {
                    RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(_doc, _activeUiView));
                }
                // Moves of under 2 pixels are ignored. The finally block still clears
                // _isCalculating on this early return.
                if (AreSame(_lastPoint, point))
                    return;
                _lastPoint = point;
                _isCalculating = true;
                _needToSendEsc = false;
                // Pending crease changes from the previous position are discarded. After this call
                // they describe only the current move.
                _elementToRemovePreHighlightAfter = null;
                _elementToPrehighlightAfter = null;
                _orderedSetPosition = 0;
                _currentCell = GetCellByPoint(point);
                ClearRectangularPrehighlight();
                _lastOrderedSetOfElements = GetClosestElementToScreenPoint(_currentCell, point);
                elementForPrehighlight = _lastOrderedSetOfElements.FirstOrDefault();
                ProccedNewPrehighlight(elementForPrehighlight);
            }
            finally
            {
                // Esc is sent only when a crease gained or lost its pre-highlight. The mouse hook
                // is deactivated first and the Esc is marked as coming from the mouse.
                _isCalculating = false;
                if (_needToSendEsc)
                {
                    _temporaryPointsMouseHook.Deactivate();
                    _currentState.EscSender = EscSender.MouseLeftButton;
                    _currentState.PostAction = PostAction.SendFakeMouseMove;
                    _pressKey.Esc();
                }
            }
        }

        /// <summary>
        /// Returns false when no rectangle has been recorded yet, so the first handler call always
        /// rebuilds the grid.
        /// </summary>
        private bool WindowRectangleSame(Rectangle currentRectangle, Rectangle lastRectangleForPointsCalculation)
        {
            if (lastRectangleForPointsCalculation == null)
                return false;
            if (currentRectangle.Left != lastRectangleForPointsCalculation.Left)
                return false;
            if (currentRectangle.Right != lastRectangleForPointsCalculation.Right)
                return false;
            if (currentRectangle.Top != lastRectangleForPointsCalculation.Top)
                return false;
            return currentRectangle.Bottom == lastRectangleForPointsCalculation.Bottom;
        }

        /// <summary>
        /// Null means nothing is near, so the current highlight is dropped. Re-selecting the
        /// element that is already highlighted does nothing, which avoids redundant redraws and
        /// crease Esc presses.
        /// </summary>
        private void ProccedNewPrehighlight(IHighlightElement closestHighlightedElement)
        {
            if (closestHighlightedElement == null)
            {
                UnhighlightCurrentPrehighlightedElement();
                _prehighlightedElement = null;
                return;
            }
            if (_prehighlightedElement != null && _prehighlightedElement == closestHighlightedElement)
                return;
            UnhighlightCurrentPrehighlightedElement();
            PrehighlightNewPrehighlightedElement(closestHighlightedElement);
            _prehighlightedElement = closestHighlightedElement;
        }

        /// <summary>
        /// Returns false if either point is null, so the first move is always processed. For
        /// example, (100,100) to (101,101) counts as the same point, while (100,100) to (102,100)
        /// does not.
        /// </summary>
        private bool AreSame(Point? lastPoint, Point? point)
        {
            if (!lastPoint.HasValue || !point.HasValue)
                return false;
            var pr = lastPoint.Value;
            if (Math.Abs(pr.X - point.Value.X) >= 2)
                return false;
            if (Math.Abs(pr.Y - point.Value.Y) >= 2)
                return false;
            return true;
        }

        /// <summary>
        /// Returns null outside the grid. For example, with the left border at 0, X = 1910 gives
        /// column 38, which is past the last index in a 38-column grid.
        /// </summary>
        private TemporaryPointsCell GetCellByPoint(Point? point)
        {
            if (!point.HasValue)
                return null;
            var pr = point.Value;
            var column = (pr.X - _leftScreenBorder) / CellSize;
            if (column > _widthDimension - 1)
                return null;
            if (column < 0)
                return null;
            var row = (pr.Y - _topScreenBorder) / CellSize;
            if (row < 0)
                return null;
            if (row > _heightDimension - 1)
                return null;
            return _cellsArray[row, column];
        }

        /// <summary>
        /// Topo points are drawn at once. A crease is only recorded for the caller, and an Esc is
        /// requested.
        /// </summary>
        private void PrehighlightNewPrehighlightedElement(IHighlightElement closestHighlightedElement)
        {
            if (closestHighlightedElement is TemporaryGraphicTopoPoint temporaryGraphicTopoPoint)
                temporaryGraphicTopoPoint.PreHighlight();
            else if (closestHighlightedElement is EnvCrease)
            {
                _elementToPrehighlightAfter = closestHighlightedElement;
                _needToSendEsc = true;
            }
        }

        /// <summary>
        /// Mirrors the pre-highlight step: a topo point is cleared directly, while a crease is
        /// recorded for removal and an Esc is requested.
        /// </summary>
        private void UnhighlightCurrentPrehighlightedElement()
        {
            if (_prehighlightedElement == null)
                return;
            if (_prehighlightedElement is TemporaryGraphicTopoPoint temporaryGraphicTopoPoint)
                temporaryGraphicTopoPoint.RemovePreHighlight();
            else if (_prehighlightedElement is EnvCrease)
            {
                _elementToRemovePreHighlightAfter = _prehighlightedElement;
                _needToSendEsc = true;
            }
        }

        /// <summary>
        /// Searches the 3×3 block of cells around the cursor. An element within 50 pixels can
        /// therefore sit in a neighbouring cell. Distinct removes creases stored in several cells.
        /// Elements whose distance is null or 50 pixels or more are dropped.
        /// </summary>
        private IList<IHighlightElement> GetClosestElementToScreenPoint(TemporaryPointsCell cell, Point? point)
        {
            if (cell == null)
                return new List<IHighlightElement>();
            if (!point.HasValue)
                return new List<IHighlightElement>();
            var cellsToProcess = ColletCellsNear(cell);
            var sortedElements = cellsToProcess
                .SelectMany(s => s.HighlightElements)
                .Distinct()
                .Select(s => (element: s, distance: GetDistance(s, point.Value)))
                .Where(x => x.distance.HasValue)
                .Where(x => x.distance.Value < 50);
            return sortedElements.OrderBy(s => s.distance.Value).Select(s => s.element).ToList();
        }

        /// <summary>
        /// Neighbours past the grid edges are skipped. A corner cell yields 4 cells, an edge cell
        /// 6, and an inner cell 9.
        /// </summary>
        private IList<TemporaryPointsCell> ColletCellsNear(TemporaryPointsCell cell)
        {
            var result = new List<TemporaryPointsCell>();
            for (var i = -1; i < 2; i++)
            {
                var newI = cell.I + i;
                for (var j = -1; j < 2; j++)
                {
                    var newJ = cell.J + j;
                    if (newJ < 0)
                        continue;
                    if (newI < 0)
                        continue;
                    if (newJ > _widthDimension - 1)
                        continue;
                    if (newI > _heightDimension - 1)
                        continue;
                    result.Add(_cellsArray[newI, newJ]);
                }
            }
            return result;
        }

        /// <summary>
        /// Other element types get null, so GetClosestElementToScreenPoint filters them out.
        /// </summary>
        private double? GetDistance(IHighlightElement element, Point position)
        {
            if (element is TemporaryGraphicTopoPoint point)
            {
                return point.ScreenDistanceTo(position);
            }
            if (element is EnvCrease crease)
            {
                return crease.GetScreenDistanceWithEndChecking(position);
            }
            return null;
        }

        /// <summary>
        /// Records the current window rectangle and replaces every cell with an empty one. Points
        /// and creases are then projected again, so nothing from the old layout stays in the grid.
        /// </summary>
        private void RecalculatePointsAndCreasesPositions(UIView activeUiView, Transform transform)
        {
            _lastRectangleForPointsCalculation = activeUiView.GetWindowRectangle();
            ClearDictionary();
            CalculateScreenPositionsForPoints(activeUiView, transform);
            CalculateScreenPositionsForCreases(activeUiView, transform);
        }

        /// <summary>
        /// Each crease is filed into the cells of both its screen end points. It is then filed into
        /// both neighbouring cells at every cell boundary its screen line crosses. This lets
        /// nearest-element searches find it along its whole length.
        /// </summary>
        private void CalculateScreenPositionsForCreases(UIView activeUiView, Transform transform)
        {
            var startPoints = _allCreases.Select(s => s.Line.GetEndPoint(0)).ToList();
            var screenStartPoints = FromRevitToScreen(activeUiView, transform, startPoints);
            var endPoints = _allCreases.Select(s => s.Line.GetEndPoint(1)).ToList();
            var screenEndPoints = FromRevitToScreen(activeUiView, transform, endPoints);
            for (var i = 0; i < _allCreases.Count; i++)
            {
                var envCrease = _allCreases[i];
                var screenStartPoint = screenStartPoints[i];
                var screenEndPointStart = (screenStartPoint.X - _leftScreenBorder) / CellSize;
                var screenEndPointStartRow = (screenStartPoint.Y - _topScreenBorder) / CellSize;
                AddCreaseToArray(screenEndPointStartRow, screenEndPointStart, envCrease);
                var screenEndPoint = screenEndPoints[i];
                var screenEndPointEnd = (screenEndPoint.X - _leftScreenBorder) / CellSize;
                var screenEndPointEndRow = (screenEndPoint.Y - _topScreenBorder) / CellSize;
                AddCreaseToArray(screenEndPointEndRow, screenEndPointEnd, envCrease);
                var f = new XYZ(screenStartPoint.X, screenStartPoint.Y, 0);
                var s = new XYZ(screenEndPoint.X, screenEndPoint.Y, 0);
                Line screenLine;
                if (f.DistanceTo(s) < 5)
                    screenLine = null;
                else
                    screenLine = Line.CreateBound(f, s);
                envCrease.SetScreenLine(screenLine);
                if (screenLine == null)
                    continue;
                // One boundary is made per index from just after the lower end cell up to the
                // higher one. Start column 1 and end column 3 give vertical boundaries 2 and 3.
                var rowLines = CreateCellLines(screenEndPointStartRow, screenEndPointEndRow, CellLineType.Horizontal);
                var columnLines = CreateCellLines(screenEndPointStart, screenEndPointEnd, CellLineType.Vertical);
                var lineForIntersection = rowLines.Concat(columnLines).ToList();
                foreach (var line in lineForIntersection)
                {
                    // Only a real crossing (Overlap) adds cells. result[0] is the crossing point,
                    // which is then turned into a cell index with the same border offsets.
                    var compareResult = screenLine.Intersect(line.Line, out var result);
                    if (!compareResult.Equals(SetComparisonResult.Overlap))
                        continue;
                    var poin = result[0].XYZPoint;
                    if (line.CellLineType.Equals(CellLineType.Horizontal))
                    {
                        var column = (int)((poin.X - _leftScreenBorder) / CellSize);
                        // Boundary index n lies between rows n-1 and n, so the crease goes into
                        // both rows at the crossing column.
                        AddCreaseToArray(line.LineIndex - 1, column, envCrease);
                        AddCreaseToArray(line.LineIndex, column, envCrease);
                    }
                    else
                    {
                        var row = (int)((poin.Y - _topScreenBorder) / CellSize);
                        // For vertical lines the line index is the column, so the arguments are
                        // passed as (row, column) like AddCreaseToArray expects.
                        AddCreaseToArray(row, line.LineIndex, envCrease);
                        AddCreaseToArray(row, line.LineIndex - 1, envCrease);
                    }
                }
            }
        }

        /// <summary>
        /// Start and end in the same cell means there are no boundaries to cross, so the list is
        /// empty.
        /// </summary>
        private IList<CellLine> CreateCellLines(int startIndex, int endIndex, CellLineType type)
        {
            if (startIndex == endIndex)
                return new List<CellLine>();
            var min = Math.Min(startIndex, endIndex);
            var max = Math.Max(startIndex, endIndex);
            var cellLines = new List<CellLine>();
            for (var i = min + 1; i <= max; i++)
                cellLines.Add(new CellLine(i, CellSize, type));
            return cellLines;
        }

        /// <summary>
        /// Rejects any index at or below zero, or at or past the grid size. Indices computed from
        /// off-screen crossings therefore never reach _cellsArray.
        /// </summary>
        private void AddCreaseToArray(int rowIndex, int columnIndex, EnvCrease envCrease)
        {
            if (rowIndex <= 0)
                return;
            if (rowIndex >= _heightDimension)
                return;
            if (columnIndex <= 0)
                return;
            if (columnIndex >= _widthDimension)
                return;
            _cellsArray[rowIndex, columnIndex].HighlightElements.Add(envCrease);
        }

        /// <summary>
        /// Fills every slot with a fresh cell that knows its own row and column. ColletCellsNear
        /// reads these to find neighbours.
        /// </summary>
        private void ClearDictionary()
        {
            var i = 0;
            while (i < _heightDimension)
            {
                var j = 0;
                while (j < _widthDimension)
                {
                    _cellsArray[i, j] = new TemporaryPointsCell(i, j);
                    j++;
                }
                i++;
            }
        }

        /// <summary>
        /// Points that project outside the grid get no screen position and no cell. They cannot be
        /// found by hovering or by a rectangle until the view changes.
        /// </summary>
        private void CalculateScreenPositionsForPoints(UIView activeUiView, Transform transform)
        {
            var screenPositionsOfAllPoints = FromRevitToScreen(activeUiView, transform, _allTemporaryPoints.Select(s => s.XYZPoint).ToList());
            var k = 0;
            while (k < _allTemporaryPoints.Count)
            {
                var point = _allTemporaryPoints[k];
                var pos = screenPositionsOfAllPoints[k];
                var column = (int)((pos.X - _leftScreenBorder) / CellSize);
                var row = (int)((pos.Y - _topScreenBorder) / CellSize);
                if (column < 0)
                {
                    k += 1;
                    continue;
                }
                if (row < 0)
                {
                    k += 1;
                    continue;
                }
                if (column > _widthDimension - 1)
                {
                    k += 1;
                    continue;
                }
                if (row > _heightDimension - 1)
                {
                    k += 1;
                    continue;
                }
                point.SetScreenPosition(pos);
                _cellsArray[row, column].HighlightElements.Add(point);
                k += 1;
            }
        }

        /// <summary>
        /// The transform's origin is zoom corner 0, so in view space that corner is (0,0) and
        /// corner 1 gives the visible width and height. Each point becomes a fraction of that size
        /// and is scaled to the window. Y is flipped because pixel Y grows downward. For example, a
        /// point 25 units across a 100-unit-wide view, in a window with left edge 200 and width
        /// 800, maps to X = 400.
        /// </summary>
        private Point[] FromRevitToScreen(UIView uiview, Transform transform, IList<XYZ> points)
        {
            var zoomCorners = uiview.GetZoomCorners();
            var windowRectangle = uiview.GetWindowRectangle();
            var screen_width = windowRectangle.Right - windowRectangle.Left;
            var screen_height = windowRectangle.Bottom - windowRectangle.Top;
            var transfromedePoints = zoomCorners.Select(s => transform.Inverse.OfPoint(s)).ToList();
            var pixels = new Point[points.Count];
            for (var i = 0; i < points.Count; ++i)
            {
                var intersectPoint0 = transform.Inverse.OfPoint(points[i]);
                var rx = intersectPoint0.X / transfromedePoints[1].X;
                var ry = intersectPoint0.Y / transfromedePoints[1].Y;
                var ax = windowRectangle.Left + rx * screen_width;
                var ay = windowRectangle.Top + (1 - ry) * screen_height;
                pixels[i] = new Point((int)ax, (int)ay);
            }
            return pixels;
        }

        public void UnregisterHooks()
        {
            _temporaryPointsMouseHook?.Deactivate();
            _temporaryPointsMouseHook?.Unregister();
            _keyboardHook?.Disactivate();
            _keyboardHook?.Unregister();
        }

        /// <summary>
        /// Builds the grid, then blocks until the rectangle pick ends, and returns the combined
        /// selection.
        /// </summary>
        public IList<IHighlightElement> Start(UIApplication uiApplication, TemporaryPointsSelectionSettings settings)
        {
            PrepareSelection(uiApplication, settings);
            return StartSelection(uiApplication.ActiveUIDocument);
        }

        /// <summary>
        /// Resets all per-session state and caches the active UIView and the creases. Only points
        /// accepted by settings.TopoFilter are kept. The grid is then built for the current view.
        /// Hooks are activated only when settings.ActivateHooks is set.
        /// </summary>
        public void PrepareSelection(UIApplication uiApplication, TemporaryPointsSelectionSettings settings)
        {
            _doc = uiApplication.ActiveUIDocument.Document;
            _uiDoc = uiApplication.ActiveUIDocument;
            var calculationSettings = settings;
            _lastPointsForDirectShape = new List<TemporaryGraphicTopoPoint>();
            _firstPointOnPlane = null;
            _pushRectanglePosition = null;
            _secondRectanglePosition = null;
            var uiDoc = uiApplication.ActiveUIDocument;
            if (settings.ActivateHooks)
                _keyboardHook?.Activate();
            _currentCell = null;
            _activeUiView = GetActiveUIView(uiDoc);
            _allCreases = _creaseManager.GetAllCreases();
            _viewOrientationChangedManager.Activate(uiDoc.Document);
            _isCalculating = false;
            _isWaitingCalculation = false;
            _prehighlightedRectangularPoints = new List<TemporaryGraphicTopoPoint>();
            _lastCellForDirectShape = null;
            _allTemporaryPoints = _temporaryPointsStorage.GetTemporaryPoints().Where(x => calculationSettings.TopoFilter.Invoke(x)).ToList();
            _viewOrientationChangedManager.SetActiveUIView(_activeUiView);
            _lastPoint = null;
            _elementToPrehighlightAfter = null;
            _elementToRemovePreHighlightAfter = null;
            if (settings.ActivateHooks)
                _temporaryPointsMouseHook?.Activate();
            ClearDictionary();
            // The grid is filled here so hover works on the first mouse move, even before any
            // handler rebuilds it.
            RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(uiDoc.Document, _activeUiView));
        }

        /// <summary>
        /// Creates direct shapes for the points in the cell under the given pixel and deletes the
        /// ones made for the previous cell. Nothing is done while the pixel stays in the same cell
        /// object.
        /// </summary>
        public void UpdateDirectShapesInArea(Point point)
        {
            var currentCell = GetCellByPoint(point);
            if (ReferenceEquals(currentCell, _lastCellForDirectShape))
                return;
            var points = currentCell.HighlightElements.OfType<TemporaryGraphicTopoPoint>().ToList();
            // A cell with more than 20 points gets no shapes. Any shapes made for the previous
            // cell are still deleted.
            if (points.Count > 20)
                points = new List<TemporaryGraphicTopoPoint>();
            var needToCreate = points.Where(x => _lastPointsForDirectShape.Contains(x) == false).ToList();
            foreach (var temporaryGraphicTopoPoint in needToCreate)
                temporaryGraphicTopoPoint.CreateDirectShape(_doc, _markStorage);
            var needToDelete = _lastPointsForDirectShape.Where(x => points.Contains(x) == false).ToList();
            // Points whose shape id is InvalidElementId are left out, so only existing elements
            // are passed to Delete.
            var previousElementIds = needToDelete.Select(s => s.GetMainElemId()).Where(x => x.Equals(ElementId.InvalidElementId) == false).ToList();
            if (previousElementIds.Any())
                _doc.Delete(previousElementIds);
            // The document is regenerated only when a shape was actually created or deleted.
            if (needToCreate.Any() || previousElementIds.Any())
                _doc.Regenerate();
            _lastPointsForDirectShape = points;
        }

        public XYZ GetFirstPointOnPlaneForMovePressedButton()
        {
            return _firstPointOnPlane;
        }

        public void ResetPreviewElement()
        {
            _prehighlightedElement = null;
        }

        public IHighlightElement GetPrehighlightedElement()
        {
            return _prehighlightedElement;
        }

        /// <summary>
        /// The basis is built from the view's right and up directions, with its origin at zoom
        /// corner 0. Inverse maps model points to view-plane coordinates for FromRevitToScreen.
        /// </summary>
        private Transform GetTransformFromUIView(Document document, UIView activeUiView)
        {
            var view = document.GetElement(activeUiView.ViewId) as View;
            var transform = Transform.Identity;
            transform.Origin = activeUiView.GetZoomCorners()[0];
            transform.BasisX = view.RightDirection.Normalize();
            transform.BasisY = view.UpDirection.Normalize();
            transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY).Normalize();
            return transform;
        }

        private UIView GetActiveUIView(UIDocument uiDoc)
        {
            return uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
        }

        /// <summary>
        /// Blocks in PickElementsByRectangle while the hooks update the pre-highlights. If the pick
        /// throws, as Revit does when a pick is cancelled, the finally block still runs Finish and
        /// clears the waiting flag.
        /// </summary>
        private IList<IHighlightElement> StartSelection(UIDocument uiDoc)
        {
            try
            {
                var elements = uiDoc.Selection.PickElementsByRectangle(_filtersFactory.GetHighlightedTopoElementSelectionFilter());
                var action = _highlightActionManager.GetHighlightAction();
                // With the Decline action, the picked elements are replaced by those under the
                // last dragged rectangle, as found by the bounding-box intersector.
                if (action.Equals(HighlightAction.Decline))
                    elements = GetElementsThrowSolidIntersector();
                IList<IHighlightElement> eltomodelCreases = elements
                    .Select(x => new Reference(x))
                    .Select(s => _creaseManager.GetCreaseFromReference(s))
                    .Where(x => x != null)
                    .ToList();
                Thread.Sleep(70);
                // From here on, new hook callbacks return at once. The empty loop then waits for a
                // handler that is already running, so the rectangle set and nearest element are
                // stable when read.
                lock (_calculationLock)
                {
                    _isWaitingCalculation = true;
                }
                while (_isCalculating)
                { }
                // The result is the rectangle points, then the picked creases, then the hovered
                // element if there is one, then the selection manager's pre-highlighted elements.
                var prehighlighted = _prehighlightedRectangularPoints.Concat(eltomodelCreases).ToList();
                if (_prehighlightedElement != null)
                    prehighlighted.Add(_prehighlightedElement);
                var resultList2 = _selectionManager.GetPrehighlightedElements();
                return prehighlighted.Concat(resultList2).ToList();
            }
            finally
            {
                Finish();
                // Cleared after Finish so that the hooks of the next session are not blocked.
                _isWaitingCalculation = false;
            }
        }

        /// <summary>
        /// Needs both rectangle corners from OnMoveRectangle. Without a drag, the result is empty.
        /// </summary>
        private IList<Element> GetElementsThrowSolidIntersector()
        {
            if (!_pushRectanglePosition.HasValue || !_secondRectanglePosition.HasValue)
                return new List<Element>();
            return _boundingBoxIntersector.GetUnderRectangle(_uiDoc.ActiveGraphicalView, (_pushRectanglePosition.Value, _secondRectanglePosition.Value));
        }

        /// <summary>
        /// Deactivates the view tracking and both hooks, drops the point list and empties the grid.
        /// The hooks stay registered for the next PrepareSelection.
        /// </summary>
        public void Finish()
        {
            _viewOrientationChangedManager?.Deactivate();
            _allTemporaryPoints = null;
            _temporaryPointsMouseHook?.Deactivate();
            _keyboardHook?.Disactivate();
            ClearDictionary();
        }
    }
}

/*
 * Works out which temporary topography points and creases are under the cursor while Revit runs a
 * rectangle pick, and decides what is prehighlighted and what the pick returns. Register sizes a
 * grid of 50-pixel screen cells. PrepareSelection loads the points and creases, projects them to
 * screen pixels and files each into the cells it covers; the grid is rebuilt when the view window
 * rectangle or the view orientation changes. Mouse and Tab hook handlers read the grid to move the
 * prehighlight, and crease changes or a long press end the pick by sending Esc with a PostAction
 * on the shared current state. StartSelection waits for any running hook calculation, then merges
 * all sources into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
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
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using Point = System.Drawing.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    /// <summary>
    /// Every field below holds per-selection state that PrepareSelection resets, so two overlapping
    /// selections on one instance would share and overwrite it.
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
        /// Points that passed the settings filter in PrepareSelection; Finish sets this to null, so
        /// PrepareSelection must run again before the grid can be rebuilt.
        /// </summary>
        private IList<TemporaryGraphicTopoPoint> _allTemporaryPoints;
        private int _widthDimension;
        private int _heightDimension;
        /// <summary>
        /// Grid of screen cells indexed [row, column], that is [_heightDimension, _widthDimension];
        /// each cell lists the points and creases whose screen positions fall in it.
        /// </summary>
        private TemporaryPointsCell[,] _cellsArray;
        /// <summary>
        /// Points currently prehighlighted by a rectangle drag; OnMoveRectangle diffs against this
        /// list so that only points whose state changes are touched.
        /// </summary>
        private IList<TemporaryGraphicTopoPoint> _prehighlightedRectangularPoints;
        /// <summary>
        /// The single element prehighlighted by cursor hover or Tab; StartSelection adds it to the
        /// result if it is still set.
        /// </summary>
        private IHighlightElement _prehighlightedElement;
        /// <summary>
        /// Cell edge in screen pixels; also the hover radius, since GetClosestElementToScreenPoint
        /// drops elements 50 or more pixels away.
        /// </summary>
        private const int CellSize = 50;
        /// <summary>
        /// Set while a hook handler is working; StartSelection busy-waits on this, so every handler
        /// clears it in a finally block.
        /// </summary>
        private volatile bool _isCalculating;
        /// <summary>
        /// Set under _calculationLock by StartSelection so new hook events return at once instead
        /// of changing the prehighlight while the result is being built.
        /// </summary>
        private volatile bool _isWaitingCalculation;
        private readonly object _calculationLock = new object();
        private IList<EnvCrease> _allCreases;
        /// <summary>
        /// Crease prehighlight is not drawn here: the crease to highlight or un-highlight is stored
        /// in these two fields, Esc ends the pick, and the caller reads them through
        /// GetElementsToChangePrehighlight.
        /// </summary>
        private IHighlightElement _elementToPrehighlightAfter;
        private IHighlightElement _elementToRemovePreHighlightAfter;
        /// <summary>
        /// Raised by PrehighlightNewPrehighlightedElement or
        /// UnhighlightCurrentPrehighlightedElement when a crease is involved; the finally blocks of
        /// OnMove and OnTabPressed check it and press Esc.
        /// </summary>
        private bool _needToSendEsc;
        private KeyboardHook _keyboardHook;
        private TemporaryPointsCell _currentCell;
        /// <summary>
        /// Hover candidates near the cursor sorted by ascending screen distance; Tab steps through
        /// them using _orderedSetPosition.
        /// </summary>
        private IList<IHighlightElement> _lastOrderedSetOfElements;
        private Point? _lastPoint;
        private int _orderedSetPosition;
        /// <summary>
        /// Cell and points used by UpdateDirectShapesInArea to avoid recreating direct shapes that
        /// already exist.
        /// </summary>
        private TemporaryPointsCell _lastCellForDirectShape;
        private IList<TemporaryGraphicTopoPoint> _lastPointsForDirectShape;
        private Document _doc;
        private UIDocument _uiDoc;
        /// <summary>
        /// Sketch-plane point computed on a long press; the caller reads it through
        /// GetFirstPointOnPlaneForMovePressedButton after the Esc.
        /// </summary>
        private XYZ _firstPointOnPlane;
        private UIView _activeUiView;
        /// <summary>
        /// Screen pixel coordinates of the grid origin, subtracted from every pixel position before
        /// dividing by CellSize.
        /// </summary>
        private int _leftScreenBorder;
        private int _topScreenBorder;
        /// <summary>
        /// Window rectangle of the active view when the grid was last built; null forces a rebuild
        /// on the next hook event.
        /// </summary>
        private Rectangle _lastRectangleForPointsCalculation;
        /// <summary>
        /// Corners of the current rectangle drag in screen pixels, used when the highlight action
        /// asks for elements found by the bounding box intersector.
        /// </summary>
        private Point? _pushRectanglePosition;
        private Point? _secondRectanglePosition;

        public TemporaryPointsSelectionManager(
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
            IBoundingBoxIntersector boundingBoxIntersector)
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
        /// Returns the pair (crease to un-highlight, crease to highlight) left by the last hover or
        /// Tab that sent Esc; either item may be null.
        /// </summary>
        public (IHighlightElement, IHighlightElement) GetElementsToChangePrehighlight()
        {
            return (_elementToRemovePreHighlightAfter, _elementToPrehighlightAfter);
        }


        /// <summary>
        /// Must run before PrepareSelection: it allocates the cell array that ClearDictionary
        /// fills. Integer division drops any part-cell at the right and bottom edges, for example a
        /// width of 1920 gives 38 columns covering 1900 pixels.
        /// </summary>
        public void Register(UIControlledApplication uiApplication)
        {
            _viewOrientationChangedManager.Register();
            System.Drawing.Rectangle rectangle = _screenManager.GetCommonRectangle();
            _widthDimension = rectangle.Width / CellSize;
            _heightDimension = rectangle.Height / CellSize;
            _cellsArray = new TemporaryPointsCell[_heightDimension, _widthDimension];
            // A view orientation change rebuilds the whole grid through the same method the hook
            // handlers use when the window rectangle changes.
            _viewOrientationChangedManager.ViewOrientationChanged += RecalculatePointsAndCreasesPositions;
            _leftScreenBorder = rectangle.Left;
            _topScreenBorder = rectangle.Top;
            // Null makes WindowRectangleSame report a change, so the first hook event rebuilds the
            // grid.
            _lastRectangleForPointsCalculation = null;
        }
                                 
        /// <summary>
        /// Runs when the mouse hook reports the cursor held still. The pick ends only if something
        /// is prehighlighted, it reports itself highlighted, and a sketch-plane point can be found;
        /// otherwise nothing happens.
        /// </summary>
        private void OnMouseLongPressedInOnePosition()
        {
            if (_prehighlightedElement == null)
                return;

            if (!_prehighlightedElement.IsHighlighted)
                return;

            _firstPointOnPlane = GetFirstPointOnPlane();
            if (_firstPointOnPlane == null)
                return;

            // The PostAction must be set before Esc so that the code resuming after the cancelled
            // pick knows to continue from the current position.
            _currentState.PostAction = PostAction.EscapeWithCurrentPosition;
            _pressKey.Esc();
        }

        private XYZ GetFirstPointOnPlane()
        {
            if (_prehighlightedElement is ITopoPoint topoPoint)
                return GetFirstPointOnPlaneForTopoPoint(topoPoint);

            if (_prehighlightedElement is EnvCrease envCrease)
                return GetFirstPointOnPlaneForEnvCrease(envCrease);

            return null;
        }

        /// <summary>
        /// Projects the cursor onto the crease's screen segment, converts that pixel point to model
        /// coordinates and casts a ray along the view direction onto the sketch plane. A crease
        /// whose ends fell on the same pixel has no screen line and yields null.
        /// </summary>
        private XYZ GetFirstPointOnPlaneForEnvCrease(EnvCrease envCrease)
        {
            Line screenLine = envCrease.GetScreenLine();
            if (screenLine == null)
                return null;
                
            System.Drawing.Point point = Cursor.Position;
            // Line.Project on a bound line returns the closest point on the segment, so a cursor
            // beyond an end snaps to that end.
            XYZ pointOnFace = screenLine.Project(new XYZ(point.X, point.Y, 0D)).XYZPoint;
            XYZ startPointRevit = _coordinateTransformer.FromScreenToRevit(_activeUiView, _uiDoc.ActiveGraphicalView, pointOnFace.X, pointOnFace.Y);
            return _sketchPlaneManager.IntersectRayWithPlane(startPointRevit, _uiDoc.ActiveGraphicalView.ViewDirection);
        }

        /// <summary>
        /// Casts a ray from the point's model position along the view direction onto the current
        /// sketch plane.
        /// </summary>
        private XYZ GetFirstPointOnPlaneForTopoPoint(ITopoPoint topoPoint)
        {
            return _sketchPlaneManager.IntersectRayWithPlane(topoPoint.XYZPoint, _uiDoc.ActiveGraphicalView.ViewDirection);
        }

        /// <summary>
        /// Tab handler. It cycles the prehighlight through the hover candidates, except when the
        /// only candidate is a crease that is already prehighlighted, in which case it ends the
        /// pick with Esc at once.
        /// </summary>
        private void OnTabPressed()
        {
            try
            {
                // Cleared first so that an Esc is sent in the finally block only when the new
                // prehighlight involves a crease.
                _needToSendEsc = false;
                if (_prehighlightedElement == null)
                    return;

                if (_prehighlightedElement is not EnvCrease || _lastOrderedSetOfElements.Count != 1)
                {
                    // Wraps to zero past the end; with an empty candidate list the index stays 0
                    // and Any() is false, so the prehighlight is cleared.
                    _orderedSetPosition = GetNextPosition(_orderedSetPosition, _lastOrderedSetOfElements.Count);
                    IHighlightElement elementToPrehighlightAfter = _lastOrderedSetOfElements.Any() ? _lastOrderedSetOfElements[_orderedSetPosition] : null;
                    ProccedNewPrehighlight(elementToPrehighlightAfter);
                    return;
                }

                _currentState.PostAction = PostAction.EscapeWithCurrentPosition;
                _pressKey.Esc();
            }
            finally
            {
                // Runs after an early return as well, so a crease change made by
                // ProccedNewPrehighlight always ends the pick.
                if (_needToSendEsc)
                {
                    _currentState.PostAction = PostAction.EscapeWithCurrentPosition;
                    _pressKey.Esc();
                }
            }
        }

        /// <summary>
        /// Cyclic increment: with count 3, position 2 becomes 3, which is not below 3, so it
        /// returns 0.
        /// </summary>
        private int GetNextPosition(int orderedSetPosition, int count)
        {
            int newPosition = orderedSetPosition + 1;
            return newPosition < count ? newPosition : 0;
        }

        /// <summary>
        /// Full teardown: stops both hooks and removes the handlers added in RegisterHooks. It is
        /// null-safe when RegisterHooks never ran.
        /// </summary>
        public void Unregister()
        {
            _temporaryPointsMouseHook?.Deactivate();
            _temporaryPointsMouseHook?.Unregister();
            if (_temporaryPointsMouseHook != null)
            {
                _temporaryPointsMouseHook.Move -= OnMove;
                _temporaryPointsMouseHook.MoveRectangle -= OnMoveRectangle;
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
        /// Installs the mouse hook and a Tab-only keyboard hook on Revit's main window and wires
        /// the handlers. Both hooks are left inactive; PrepareSelection activates them only when
        /// the settings ask for it.
        /// </summary>
        public void RegisterHooks(UIApplication uiApplication)
        {
            _temporaryPointsMouseHook.Register(uiApplication.MainWindowHandle);
            _keyboardHook = new KeyboardHook([KeyboardHookButtons.Tab], uiApplication.MainWindowHandle.ToInt64());

            _temporaryPointsMouseHook.Move += OnMove;
            _temporaryPointsMouseHook.MoveRectangle += OnMoveRectangle;
            _keyboardHook.ButtonPressedAndReleased += OnTabPressed;
            _temporaryPointsMouseHook.MouseLongPressedInOnePosition += OnMouseLongPressedInOnePosition;
            _keyboardHook.Register();
            _temporaryPointsMouseHook.Deactivate();
            _keyboardHook.Disactivate();
        }

        /// <summary>
        /// Rectangle-drag handler: refreshes the grid if the view window moved or resized, drops
        /// any single hover prehighlight, and prehighlights exactly the points whose screen
        /// positions lie inside the dragged rectangle.
        /// </summary>
        private void OnMoveRectangle(Point? pushPosition, Point? currentPosition)
        {
            // The waiting check and the busy flag are set together under the lock, so once
            // StartSelection has set the waiting flag no new calculation can begin.
            lock (_calculationLock)
            {
                if (_isWaitingCalculation)
                    return;

                _isCalculating = true;
            }

            // Stored before the work so GetElementsThrowSolidIntersector sees the latest drag
            // corners even if the grid rebuild throws.
            _pushRectanglePosition = pushPosition;
            _secondRectanglePosition = currentPosition;
            try
            {
                _isCalculating = true;

                if (WindowRectangleSame(_activeUiView.GetWindowRectangle(), _lastRectangleForPointsCalculation) == false)
                    RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(_doc, _activeUiView));

                // When a crease was hovered this only records it and raises _needToSendEsc; this
                // handler never sends the Esc.
                UnhighlightCurrentPrehighlightedElement();
                IList<TemporaryGraphicTopoPoint> newRectangularPrehighlightedPoints = CollectPointsInArea(pushPosition, currentPosition);
                _prehighlightedElement = null;
                _currentCell = null;


                // ToList materialises the Except result before the points' highlight state
                // changes; points in both lists are left alone.
                foreach (TemporaryGraphicTopoPoint newPoint in newRectangularPrehighlightedPoints.Except(_prehighlightedRectangularPoints).ToList())
                {
                    newPoint.PreHighlight();
                }

                foreach (TemporaryGraphicTopoPoint oldPoint in _prehighlightedRectangularPoints.Except(newRectangularPrehighlightedPoints).ToList())
                {
                    oldPoint.RemovePreHighlight();
                }

                _prehighlightedRectangularPoints = newRectangularPrehighlightedPoints;
            }
            finally
            {
                _isCalculating = false;
            }
        }

        /// <summary>
        /// Un-highlights every rectangle-selected point and empties the list; OnMove calls this so
        /// hovering discards a previous drag.
        /// </summary>
        private void ClearRectangularPrehighlight()
        {
            foreach (TemporaryGraphicTopoPoint oldPoint in _prehighlightedRectangularPoints)
            {
                oldPoint.RemovePreHighlight();
            }

            _prehighlightedRectangularPoints.Clear();
        }

        /// <summary>
        /// Returns the points whose screen positions lie inside the rectangle given by two corners
        /// in either order, because min and max are taken. Only the cells spanning the rectangle
        /// are scanned, and the index range is clamped to the grid.
        /// </summary>
        private IList<TemporaryGraphicTopoPoint> CollectPointsInArea(Point? currentPosition, Point? pushPosition)
        {
            const int cellSize = CellSize;
            if (!currentPosition.HasValue || !pushPosition.HasValue)
            {
                return new List<TemporaryGraphicTopoPoint>();
            }

            int minX = Math.Min(currentPosition.Value.X, pushPosition.Value.X);
            int maxX = Math.Max(currentPosition.Value.X, pushPosition.Value.X);
            int minY = Math.Min(currentPosition.Value.Y, pushPosition.Value.Y);
            int maxY = Math.Max(currentPosition.Value.Y, pushPosition.Value.Y);

            // Example with borders at 0: corners (120, 30) and (260, 140) give columns 2 to 5 and
            // rows 0 to 2. Those cells are scanned and a point is kept only if X is in 120 to 260
            // and Y is in 30 to 140.
            int currentWidth = (currentPosition.Value.X - _leftScreenBorder) / cellSize;
            int pushWidth = (pushPosition.Value.X - _leftScreenBorder) / cellSize;
            int startWidth = AdjustRowIndex(Math.Min(currentWidth, pushWidth));
            int finWidth = AdjustRowIndex(Math.Max(currentWidth, pushWidth));

            int currentHeight = (currentPosition.Value.Y - _topScreenBorder) / cellSize;
            int pushHeight = (pushPosition.Value.Y - _topScreenBorder) / cellSize;
            int startHeight = AdjustColumnIndex(Math.Min(currentHeight, pushHeight));
            int finHeight = AdjustColumnIndex(Math.Max(currentHeight, pushHeight));
            var points = new List<TemporaryGraphicTopoPoint>();

            for (int i = startHeight; i <= finHeight; i++)
            {
                for (int j = startWidth; j <= finWidth; j++)
                {
                    // Only TemporaryGraphicTopoPoint entries count; creases stored in the same
                    // cells are ignored by the rectangle.
                    var pointsInCell = _cellsArray[i, j].HighlightElements.OfType<TemporaryGraphicTopoPoint>()
                        .Where(x => IsPointInside(x.ScreenPoint, minY, maxY, minX, maxX)).ToList();
                    points.AddRange(pointsInCell);
                }
            }

            return points;
        }

        /// <summary>
        /// Inclusive pixel bounds test; a point without a screen position is never inside.
        /// </summary>
        private bool IsPointInside(Point? argPoint, int startHeight, int finHeight, int startWidth, int finWidth)
        {
            if (argPoint.HasValue == false)
                return false;

            Point point = argPoint.Value;
            if (point.Y < startHeight)
                return false;

            if (point.Y > finHeight)
                return false;

            point = argPoint.Value;
            if (point.X < startWidth)
                return false;

            point = argPoint.Value;
            if (point.X > finWidth)
                return false;

            return true;
        }

        /// <summary>
        /// Clamps to 0 through _heightDimension - 1 and is used for row indices.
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
        /// Clamps to 0 through _widthDimension - 1 and is used for column indices.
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
        /// Hover handler. It finds elements within CellSize pixels of the cursor in the surrounding
        /// 3×3 cells and prehighlights the nearest. A crease involved on either side of the change
        /// makes the finally block deactivate the mouse hook and press Esc.
        /// </summary>
        private void OnMove(Point? point)
        {
            lock (_calculationLock)
            {
                if (_isWaitingCalculation)
                    return;

                _isCalculating = true;
            }
            
            try
            {
                // The rebuild check runs before the jitter check, so a moved or resized window is
                // picked up even when the cursor hardly moved.
                if (WindowRectangleSame(_activeUiView.GetWindowRectangle(), _lastRectangleForPointsCalculation) == false)
                    RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(_doc, _activeUiView));

                // Movements under 2 pixels on both axes are ignored; the finally block still
                // clears _isCalculating.
                if (AreSame(_lastPoint, point))
                    return;

                _lastPoint = point;
                _isCalculating = true;
                _needToSendEsc = false;
                _elementToRemovePreHighlightAfter = null;
                _elementToPrehighlightAfter = null;
                // Each real move restarts Tab cycling from the nearest candidate and clears
                // pending crease changes from the previous move.
                _orderedSetPosition = 0;
                _currentCell = GetCellByPoint(point);
                // Hovering discards any rectangle prehighlight left from a drag.
                ClearRectangularPrehighlight();
                _lastOrderedSetOfElements = GetClosestElementToScreenPoint(_currentCell, point);
                IHighlightElement firstOrDefault = _lastOrderedSetOfElements.FirstOrDefault();
                ProccedNewPrehighlight(firstOrDefault);
            }
            finally
            {
                _isCalculating = false;
                // The mouse hook is deactivated before Esc, and EscSender is set, so no further
                // hover events arrive while the pick is ending.
                if (_needToSendEsc)
                {
                    _temporaryPointsMouseHook.Deactivate();
                    _currentState.EscSender = EscSender.CommonTempPointSelector;
                    _currentState.PostAction = PostAction.EscapeWithCurrentPosition;
                    _pressKey.Esc();
                }
            }
        }

        /// <summary>
        /// A null last rectangle means the grid was never built for this selection and counts as
        /// different. Otherwise all four edges must match exactly.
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

            if (currentRectangle.Bottom != lastRectangleForPointsCalculation.Bottom)
                return false;

            return true;
        }

        /// <summary>
        /// Switches the single prehighlight. Null clears it, and the same element (reference
        /// equality) is a no-op. Any other element un-highlights the old one, then prehighlights
        /// the new one.
        /// </summary>
        private void ProccedNewPrehighlight(IHighlightElement closestHighlightedElement)
        {
            if (closestHighlightedElement == null)
            {
                UnhighlightCurrentPrehighlightedElement();
                _prehighlightedElement = null;
                return;
            }

            // Returning here keeps the point from flickering and avoids sending another Esc for a
            // crease that is already prehighlighted.
            if (_prehighlightedElement != null && _prehighlightedElement == closestHighlightedElement)
                return;


            UnhighlightCurrentPrehighlightedElement();
            PrehighlightNewPrehighlightedElement(closestHighlightedElement);
            _prehighlightedElement = closestHighlightedElement;
        }


        /// <summary>
        /// Two positions count as the same when both exist and differ by at most 1 pixel on each
        /// axis. For example, (100, 100) and (101, 99) are the same, but (102, 100) is not. A null
        /// on either side counts as different.
        /// </summary>
        private bool AreSame(Point? lastPoint, Point? point)
        {
            if (!lastPoint.HasValue || !point.HasValue)
                return false;

            var lpoint = lastPoint.Value;
            if(Math.Abs(lpoint.X - point.Value.X) >= 2)
                return false;

            if (Math.Abs(lpoint.Y - point.Value.Y) >= 2)
                return false;

            return true;
        }

        /// <summary>
        /// Maps a screen pixel to its grid cell or returns null outside the grid. With the left
        /// border at 0, x = 130 gives column 2.
        /// </summary>
        private TemporaryPointsCell GetCellByPoint(Point? point)
        {
            int currentWidth;
            if (!point.HasValue)
            {
                return null;
            }

            Point pointValue = point.Value;
            // C# integer division truncates toward zero, so offsets from -49 to -1 also give index
            // 0 and pass the negative check.
            currentWidth = (pointValue.X - _leftScreenBorder) / CellSize;
            if (currentWidth < 0)
                return null;

            if (currentWidth > _widthDimension - 1)
                return null;

            int currentHeight = (pointValue.Y - _topScreenBorder) / CellSize;
            if (currentHeight < 0)
                return null;

            if (currentHeight > _heightDimension - 1)
                return null;

            return _cellsArray[currentHeight, currentWidth];
        }

        /// <summary>
        /// Points are prehighlighted directly. A crease is only recorded, with _needToSendEsc
        /// raised, so the caller can highlight it after the pick ends.
        /// </summary>
        private void PrehighlightNewPrehighlightedElement(IHighlightElement closestHighlightedElement)
        {
            if(closestHighlightedElement is TemporaryGraphicTopoPoint tgpoint)
            {
                tgpoint.PreHighlight();
                return;
            }

            if(closestHighlightedElement is EnvCrease)
            {
                _elementToPrehighlightAfter = closestHighlightedElement;
                _needToSendEsc = true;
            }
        }

        /// <summary>
        /// Mirrors PrehighlightNewPrehighlightedElement: points lose the prehighlight at once,
        /// while a crease is recorded for later removal and Esc is requested.
        /// _prehighlightedElement itself is left for the caller to reset.
        /// </summary>
        private void UnhighlightCurrentPrehighlightedElement()
        {
            if (_prehighlightedElement == null)
                return;

            IHighlightElement prehigliHighlightElement = _prehighlightedElement;
            if(prehigliHighlightElement is TemporaryGraphicTopoPoint tgpoint)
            {
                tgpoint.RemovePreHighlight();
                return;
            }

            if(prehigliHighlightElement is EnvCrease)
            {
                _elementToRemovePreHighlightAfter = _prehighlightedElement;
                _needToSendEsc = true;
            }
        }

        /// <summary>
        /// Returns hover candidates sorted by ascending screen distance, keeping only those closer
        /// than CellSize pixels. The list is empty when the cursor is off the grid.
        /// </summary>
        private IList<IHighlightElement> GetClosestElementToScreenPoint(TemporaryPointsCell cell, Point? point)
        {
            if(cell == null)
                return new List<IHighlightElement>();

            if (!point.HasValue)
                return new List<IHighlightElement>();

            IList<TemporaryPointsCell> cellsNear = ColletCellsNear(cell);
            // Distinct is needed because a crease is stored in every cell it crosses and would
            // otherwise appear several times.
            var elementsInCell = cellsNear.SelectMany(s => s.HighlightElements).Distinct();
            // An element whose distance is null, such as a type GetDistance does not handle, is
            // dropped.
            var elementsWithDistance = elementsInCell.Select(s => (element: s, distance: GetDistance(s, point.Value)))
                .Where(x => x.distance.HasValue).Where(x => x.distance.Value < CellSize).OrderBy(x => x.distance.Value)
                .Select(s => s.element).ToList();

          return elementsWithDistance;
        }

        /// <summary>
        /// Returns the cell and its existing neighbours, up to 9 cells. A corner cell gives 4,
        /// because out-of-range columns are skipped singly and an out-of-range row skips its whole
        /// inner loop.
        /// </summary>
        private IList<TemporaryPointsCell> ColletCellsNear(TemporaryPointsCell cell)
        {

            var cellsNear = new List<TemporaryPointsCell>();
            for (int i = -1; i < 2; i++)
            {
                int currentHeight = cell.I + i;
                for (int j = -1; j < 2; j++)
                {
                    int currentWidth = cell.J + j;
                    if (currentWidth < 0)
                        continue;

                    if (currentWidth > _widthDimension - 1)
                        continue;

                    if (currentHeight < 0)
                        break;

                    if (currentHeight > _heightDimension - 1)
                        break;

                    cellsNear.Add(_cellsArray[currentHeight, currentWidth]);
                }
            }

            return cellsNear;
        }

        /// <summary>
        /// Screen-pixel distance from the cursor: points use their stored screen position and
        /// creases their own end-aware measure. Any other element type gives null.
        /// </summary>
        private double? GetDistance(IHighlightElement element, Point position)
        {
            if(element is TemporaryGraphicTopoPoint tgeo)
                return tgeo.ScreenDistanceTo(position);

            if(element is EnvCrease crease)
                return crease.GetScreenDistanceWithEndChecking(position);

            return null;
        }

        /// <summary>
        /// Rebuilds the grid from scratch for the given view. The window rectangle is recorded
        /// first so that later hook events can tell whether a rebuild is needed.
        /// </summary>
        private void RecalculatePointsAndCreasesPositions(
            UIView activeUiView,
            Transform transform)
        {
            _lastRectangleForPointsCalculation = activeUiView.GetWindowRectangle();
            ClearDictionary();
            CalculateScreenPositionsForPoints(activeUiView, transform);
            CalculateScreenPositionsForCreases(activeUiView, transform);
        }

        /// <summary>
        /// Files each crease into every cell its screen segment passes through. It adds the two end
        /// cells, then finds where the segment crosses each interior grid line and adds the two
        /// cells on either side of each crossing.
        /// </summary>
        private void CalculateScreenPositionsForCreases(UIView activeUiView, Transform transform)
        {
            var allCreasesStartPoints = _allCreases.Select(s => s.Line.GetEndPoint(0)).ToList();
            var points1 = FromRevitToScreen(activeUiView, transform, allCreasesStartPoints);
            var allCreasesEndPoints = _allCreases.Select(s => s.Line.GetEndPoint(1)).ToList();
            var points2 = FromRevitToScreen(activeUiView, transform, allCreasesEndPoints);

            for (int i = 0; i < _allCreases.Count; i++)
            {
                var envCrease = _allCreases[i];
                Point point1 = points1[i];
                // Despite the names, startHeight and finHeight hold column indices computed from
                // X, and the two *HeightWidth values hold row indices computed from Y.
                int startHeight = (point1.X - _leftScreenBorder) / CellSize;

                Point point2 = points2[i];
                int finHeight = (point2.X - _leftScreenBorder) / CellSize;

                int startHeightWidth = (point1.Y - _topScreenBorder) / CellSize;
                int finHeightWidth = (point2.Y - _topScreenBorder) / CellSize;

                AddCreaseToArray(startHeightWidth, startHeight, envCrease);
                AddCreaseToArray(finHeightWidth, finHeight, envCrease);

                // Example with borders at 0: ends at (60, 40) and (210, 130) lie in columns 1 and
                // 4 and rows 0 and 2. This gives horizontal lines at indices 1 and 2 and vertical
                // lines at 2, 3 and 4.
                var linesFirst = CreateCellLines(startHeightWidth, finHeightWidth, CellLineType.Horizontal);
                var linesSecond = CreateCellLines(startHeight, finHeight, CellLineType.Vertical);
                var allLines = linesFirst.Concat(linesSecond).ToList();

                XYZ xyzPoint1 = new XYZ(point1.X, point1.Y, 0);
                XYZ xyzPoint2 = new XYZ(point2.X, point2.Y, 0);

                Line screenLine;
                // Ends within 0.0001 pixels of each other cannot form a bound line, so the crease
                // gets no screen line and stays only in its end cells.
                if (xyzPoint1.DistanceTo(xyzPoint2) < 0.0001)
                    screenLine = null;
                else
                    screenLine = Line.CreateBound(xyzPoint1, xyzPoint2);

                envCrease.SetScreenLine(screenLine);
                if (screenLine != null)
                {
                    foreach (var point in allLines)
                    {
                        // For a crossing at one point Revit's Curve.Intersect reports Overlap with
                        // the point in resultArray. Any other result means this grid line is not
                        // crossed.
                        var result = screenLine.Intersect(point.Line, out var resultArray);
                        if (!result.Equals(SetComparisonResult.Overlap))
                            continue;

                        var xyz = resultArray[0].XYZPoint;
                        var type = point.CellLineType;
                        // A horizontal line at index k separates rows k - 1 and k, so the crease
                        // is added to both at the column where it crosses.
                        if (type.Equals(CellLineType.Horizontal))
                        {
                            var width = (int)((xyz.X - _leftScreenBorder) / CellSize);
                            AddCreaseToArray(point.LineIndex - 1, width, envCrease);
                            AddCreaseToArray(point.LineIndex, width, envCrease);
                            continue;
                        }

                        // A vertical line at index k separates columns k - 1 and k; the row comes
                        // from the crossing's Y.
                        var height = (int)((xyz.Y - _topScreenBorder) / CellSize);
                        AddCreaseToArray(height, point.LineIndex, envCrease);
                        AddCreaseToArray(height, point.LineIndex - 1, envCrease);


                    }
                }
            }
        }

        private IList<CellLine> CreateCellLines(int startIndex, int endIndex, CellLineType type)
        {
            if (startIndex == endIndex)
                return new List<CellLine>();

            int min = Math.Min(startIndex, endIndex);
            int max = Math.Max(startIndex, endIndex);
            var linesBetweenBorders = new List<CellLine>();
            for (int i = min + 1; i <= max; i++)
            {
                linesBetweenBorders.Add(new CellLine(i, CellSize, type));
            }

            return linesBetweenBorders;
        }

        /// <summary>
        /// Adds the crease to one cell only when both indices pass the range checks below; indices
        /// that fail are ignored, so crossings off the grid add nothing.
        /// </summary>
        private void AddCreaseToArray(int rowIndex, int columnIndex, EnvCrease envCrease)
        {
            if (rowIndex <= 0)
                return;

            if (columnIndex > _widthDimension - 1)
                return;

            if (columnIndex <= 0)
                return;

            if (rowIndex > _heightDimension - 1)
                return;

            _cellsArray[rowIndex, columnIndex].HighlightElements.Add(envCrease);
        }

        /// <summary>
        /// Replaces every cell with a new empty one carrying its own row and column, which
        /// ColletCellsNear reads. The array must already exist from Register.
        /// </summary>
        private void ClearDictionary()
        {
            for (int i = 0; i < _heightDimension; i++)
            {
                for (int j = 0; j < _widthDimension; j++)
                {
                    _cellsArray[i, j] = new TemporaryPointsCell(i, j);
                }
            }
        }

        /// <summary>
        /// Projects all filtered points to screen pixels in one pass. Every point gets its screen
        /// position, even off-grid ones, but only points inside the grid are filed into a cell.
        /// </summary>
        private void CalculateScreenPositionsForPoints(UIView activeUiView, Transform transform)
        {
            Point[] points = FromRevitToScreen(activeUiView, transform, 
                _allTemporaryPoints.Select(s => s.XYZPoint).ToList());

            for (int i = 0; i < _allTemporaryPoints.Count; i++)
            {
                var tempPoint = _allTemporaryPoints[i];
                Point screenPoint = points[i];
                tempPoint.SetScreenPosition(screenPoint);

                int currentWidth = (screenPoint.X - _leftScreenBorder) / CellSize;
                if (currentWidth < 0)
                    continue;

                if (currentWidth > _widthDimension - 1)
                    continue;

                int currentHeight = (screenPoint.Y - _topScreenBorder) / CellSize;
                if (currentHeight < 0)
                    continue;

                if (currentHeight > _heightDimension - 1)
                    continue;

                _cellsArray[currentHeight, currentWidth].HighlightElements.Add(tempPoint);
            }
        }

        /// <summary>
        /// Converts model points to screen pixels by linear interpolation across the view's zoom
        /// rectangle. The transform places its origin at zoom corner 0, so in its frame corner 0 is
        /// at zero and corner 1 gives the view's extent.
        /// </summary>
        private Point[] FromRevitToScreen(UIView uiview, Transform transform, IList<XYZ> points)
        {
            var corners = uiview.GetZoomCorners();
            Rectangle rectangle = uiview.GetWindowRectangle();
            int width = rectangle.Right - rectangle.Left;
            int height = rectangle.Bottom - rectangle.Top;
            // transform.Inverse takes model coordinates into the view frame built by
            // GetTransformFromUIView.
            var xyzcorners = corners.Select(s => transform.Inverse.OfPoint(s)).ToList();
            Point[] screenPoints = new Point[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                XYZ point = points[i];
                XYZ xyzPoint = transform.Inverse.OfPoint(point);
                // Example: window width 1000, corner 1 at local X 20 and point at X 5 give 0.25,
                // so screenX = left + 250. Y is flipped because screen Y grows downward: relationY
                // 0.2 gives top + 0.8 × height.
                double relation = xyzPoint.X / xyzcorners[1].X;
                double relationY = xyzPoint.Y / xyzcorners[1].Y;

                int screenX = (int)(rectangle.Left + relation * width);
                int screenY = (int)(rectangle.Top + (1 - relationY) * height);

                screenPoints[i] = new Point(screenX, screenY);
            }

            return screenPoints;
          
        }

        /// <summary>
        /// Stops and removes both hooks but keeps the handler subscriptions, unlike Unregister.
        /// </summary>
        public void UnregisterHooks()
        {
            _temporaryPointsMouseHook?.Deactivate();
            _temporaryPointsMouseHook?.Unregister();
            _keyboardHook?.Disactivate();
            _keyboardHook?.Unregister();
        }

        /// <summary>
        /// One selection round: prepare the grid and hooks, then block in the Revit pick until it
        /// ends.
        /// </summary>
        public IList<IHighlightElement> Start(UIApplication uiApplication, TemporaryPointsSelectionSettings settings)
        {
            PrepareSelection(uiApplication, settings);
            return StartSelection(uiApplication.ActiveUIDocument);
        }

        /// <summary>
        /// Resets all per-selection state and loads the points accepted by settings.TopoFilter and
        /// all creases. It then builds the grid for the active view. Hooks are activated only when
        /// settings.ActivateHooks is set.
        /// </summary>
        public void PrepareSelection(UIApplication uiApplication, TemporaryPointsSelectionSettings settings)
        {
            if (settings.ActivateHooks)
            {
                _keyboardHook?.Activate();
            }

            _currentCell = null;
            _uiDoc = uiApplication.ActiveUIDocument;
            _lastCellForDirectShape = null;
            _doc = uiApplication.ActiveUIDocument.Document;
            UIDocument uiDoc = uiApplication.ActiveUIDocument;
            _viewOrientationChangedManager.Activate(uiDoc.Document);
            _lastPoint = null;


            _isCalculating = false;
            _activeUiView = GetActiveUIView(uiDoc);

            _viewOrientationChangedManager.SetActiveUIView(_activeUiView);
            _elementToPrehighlightAfter = null;
            _elementToRemovePreHighlightAfter = null;
            _prehighlightedRectangularPoints = new List<TemporaryGraphicTopoPoint>();
            _pushRectanglePosition = null;
            _secondRectanglePosition = null;
            _firstPointOnPlane = null;
            _lastPointsForDirectShape = new List<TemporaryGraphicTopoPoint>();

            // Filtering here means rejected points never enter the grid, so they can be neither
            // hovered nor rectangle-selected.
            _allTemporaryPoints = _temporaryPointsStorage.GetTemporaryPoints().Where(x => settings.TopoFilter(x)).ToList();

            _allCreases = _creaseManager.GetAllCreases();

            _isWaitingCalculation = false;
            if (settings.ActivateHooks)
            {
                _temporaryPointsMouseHook?.Activate();
            }

            // The cells are reset before the rebuild, so no entries remain from an earlier
            // selection.
            ClearDictionary();
            RecalculatePointsAndCreasesPositions(_activeUiView, GetTransformFromUIView(uiDoc.Document, _activeUiView));
        }

        /// <summary>
        /// Keeps direct shapes only for the points in the cell under the given screen point. It
        /// creates shapes for newly included points and deletes those no longer included. Deleting
        /// and regenerating change the document, which Revit allows only inside an open
        /// transaction.
        /// </summary>
        public void UpdateDirectShapesInArea(Point point)
        {
            TemporaryPointsCell current = GetCellByPoint(point);
            if (current == _lastCellForDirectShape)
                return;

            var oldPoints = _lastPointsForDirectShape;
            var points = current.HighlightElements.OfType<TemporaryGraphicTopoPoint>().ToList();
            // A cell with more than 20 points shows no shapes, and the shapes of the previous cell
            // are still removed.
            if (points.Count > 20)
                points = new List<TemporaryGraphicTopoPoint>();

            var pointsForDirectShape = points.Where(x => oldPoints.Contains(x) == false).ToList();
            foreach (var point1 in pointsForDirectShape)
            {
                point1.CreateDirectShape(_doc, _markStorage);
            }

            // Points without a created shape report InvalidElementId and are left out of the
            // delete call.
            var directShapeIdsNotToNeededForNow = oldPoints.Where(x => points.Contains(x) == false)
                .Select(s => s.GetMainElemId()).Where(x => x.Equals(ElementId.InvalidElementId) == false).ToList();
            
            if (directShapeIdsNotToNeededForNow.Any())
            {
                _doc.Delete(directShapeIdsNotToNeededForNow);
            }

            // Regenerate runs only when shapes were added or deleted, so the new shapes appear in
            // the view.
            if (pointsForDirectShape.Any() || directShapeIdsNotToNeededForNow.Any())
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
        /// Builds an orthonormal frame from the view's right and up directions, with Z as their
        /// cross product. Its origin is zoom corner 0, which FromRevitToScreen uses as the screen's
        /// lower-left reference.
        /// </summary>
        private Transform GetTransformFromUIView(Document document, UIView activeUiView)
        {
            var transform = Transform.Identity;
            var view3D = document.GetElement(activeUiView.ViewId) as Autodesk.Revit.DB.View;
            transform.BasisX = view3D.RightDirection.Normalize();
            transform.BasisY = view3D.UpDirection.Normalize();
            transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY).Normalize();
            transform.Origin = activeUiView.GetZoomCorners()[0];
            return transform;
        }

        /// <summary>
        /// Finds the open UI view showing the active graphical view; it returns null if none
        /// matches.
        /// </summary>
        private UIView GetActiveUIView(UIDocument uiDoc)
        {
            return uiDoc.GetOpenUIViews().FirstOrDefault(x =>
                ((Element)uiDoc.ActiveGraphicalView).Id.Equals(x.ViewId));
        }


        /// <summary>
        /// Runs the Revit rectangle pick, during which the hook handlers drive the prehighlight.
        /// The result merges picked creases, rectangle-selected points, the hovered element and the
        /// selection manager's prehighlighted elements. Finish runs even when the pick throws.
        /// </summary>
        private IList<IHighlightElement> StartSelection(UIDocument uiDoc)
        {
            try
            {
                ISelectionFilter elementFilter = _filtersFactory.GetHighlightedTopoElementSelectionFilter();
                // Blocks until the user finishes or cancels; an Esc sent by a handler ends it
                // here.
                IList<Element> selectedElementsByHighlightPoint = uiDoc.Selection.PickElementsByRectangle(elementFilter);

                var highlightAction = _highlightActionManager.GetHighlightAction();
                // For any highlight action other than Selection, the picked elements are replaced
                // by what the bounding box intersector finds under the last dragged rectangle.
                if (!highlightAction.Equals(HighlightAction.Selection))
                    selectedElementsByHighlightPoint = GetElementsThrowSolidIntersector();

                // Only elements that map to a crease are kept; elements with no matching crease
                // give null and are dropped.
                IList<IHighlightElement> selectedElementsByClick =
                    selectedElementsByHighlightPoint
                        .Select(s => _creaseManager.GetCreaseFromReference(new Reference(s))).Where(x => x != null)
                        .ToList();

                // The short pause lets a hook event raised just before the pick ended start its
                // calculation before further events are blocked.
                Thread.Sleep(70);
                lock (_calculationLock)
                {
                    _isWaitingCalculation = true;
                }
                // Busy-waits until any running handler clears _isCalculating, so the prehighlight
                // fields are no longer being changed when read below.
                while (_isCalculating)
                {
                }

                var elements = _prehighlightedRectangularPoints.Concat(selectedElementsByClick).ToList();
                if (_prehighlightedElement != null)
                    elements.Add(_prehighlightedElement);


                // Elements prehighlighted by the add-lines selection manager are appended, so the
                // caller gets both sources in one list.
                var selectedElementsByClickAndSelection = _selectionManager.GetPrehighlightedElements();
                return elements.Concat(selectedElementsByClickAndSelection).ToList();
            }
            finally
            {
                // Finish resets the grid and hooks first; the waiting flag is cleared afterwards
                // so that later hook events are accepted again.
                Finish();
                _isWaitingCalculation = false;
            }
        }


        /// <summary>
        /// Returns nothing unless both rectangle corners were recorded by a drag during this
        /// selection.
        /// </summary>
        IList<Element> GetElementsThrowSolidIntersector()
        {
            if (_pushRectanglePosition == null || _secondRectanglePosition == null)
                return new List<Element>();


            return _boundingBoxIntersector
                .GetUnderRectangle(_uiDoc.ActiveGraphicalView,
                    (_pushRectanglePosition.Value, _secondRectanglePosition.Value));
        }

        /// <summary>
        /// Deactivates the orientation listener and both hooks and empties the grid. The point list
        /// is dropped, so a new selection must begin with PrepareSelection.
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

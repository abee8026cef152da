/*
 * Lets the user drag the highlighted topography points with the mouse, then applies that drag to
 * the real surface. Start copies the active triangulation element and runs the preview on that
 * copy inside a transaction that is then rolled back. During the preview, PositionChanged shifts
 * the copy's points along the sketch plane as the cursor moves. The final displacement is applied
 * to the real points, followed by crease rebasing and an undo step. A one-shot timer polls the
 * physical left mouse button and, once it is released, sends a simulated push and drop.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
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

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS;

internal partial class MoveByMouseProvider : IMoveByMouseProvider
{
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    private readonly ITopoManager                    _topoManager;
    private readonly ICurrentState                   _currentState;
    private readonly IFiltersFactory                 _filtersFactory;
    private readonly ISketchPlaneManager             _sketchPlaneManager;
    private readonly IDirectContextVisualisator      _directContextVisualisator;
    private readonly ICreaseManager                  _creaseManager;
    private readonly IUndoRedoManager                _undoRedoManager;
    private readonly IViewNavigator                  _viewNavigator;
    private readonly IClickSimulator                 _clickSimulator;
    private readonly ITemporaryPointsStorage         _temporaryPointsStorage;
    private readonly IVisualisationManager           _visualisationManager;

    private UIApplication                 _uiApp;
    private Document                      _doc;
    private Selection                     _selection;
    /// <summary>
    /// Positions of the moving points in the copy, shifted after each applied step so the next step
    /// can find them.
    /// </summary>
    private List<XYZ>                     _currentPoints;
    /// <summary>
    /// Last point on the sketch plane from which the next move vector is measured.
    /// </summary>
    private XYZ                           _firstPoint;
    /// <summary>
    /// Working copy of the active triangulation edited during the preview; created in Init and
    /// cleared when Start ends.
    /// </summary>
    private TriangulationTopoElement _copiedElem;
    /// <summary>
    /// Guards PositionChanged so overlapping position updates apply their vectors one at a time
    /// against a consistent _firstPoint and _currentPoints.
    /// </summary>
    private object _lockObject = new object();
    private bool   _isLeftMouseUp;
    private bool   _isFinish;

    public MoveByMouseProvider(IHighlightedTopoElementsManager highlightedTopoElementsManager,
                               ITopoManager                    topoManager,
                               ICurrentState                   currentState,
                               IFiltersFactory                 filtersFactory,
                               ISketchPlaneManager             sketchPlaneManager,
                               IDirectContextVisualisator      directContextVisualisator,
                               ICreaseManager                  creaseManager,
                               IUndoRedoManager                undoRedoManager,
                               IViewNavigator                  viewNavigator,
                               IClickSimulator                 clickSimulator,
                               ITemporaryPointsStorage         temporaryPointsStorage,
                               IVisualisationManager           visualisationManager)
    {
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
        _topoManager                    = topoManager;
        _visualisationManager           = visualisationManager;
        _creaseManager                  = creaseManager;
        _directContextVisualisator      = directContextVisualisator;
        _clickSimulator                 = clickSimulator;
        _viewNavigator                  = viewNavigator;
        _temporaryPointsStorage         = temporaryPointsStorage;
        _sketchPlaneManager             = sketchPlaneManager;
        _undoRedoManager                = undoRedoManager;
        _filtersFactory                 = filtersFactory;
        _currentState                   = currentState;
    }

    public void Start(UIApplication uiApplication, XYZ firstPoint)
    {
        try
        {
            Init(uiApplication);

            // Taken before the preview so the cancel path knows whether crease state must be
            // reloaded.
            var hasCreases   = _topoManager.GetEnvCreases().Any();
            var topoPoints   = GetTopoPoints();
            var previewPoint = StartPreviewMovingWithTrans(firstPoint, topoPoints);

            // A null preview point ends the session without moving anything; crease state rebased
            // onto the copy during the preview is then reloaded from the document.
            if (previewPoint == null)
            {
                if (hasCreases)
                {
                    ResetCreaseFromDocument();
                }

                return;
            }

            // Example: a preview started at (0,0,0) and ended at (2,1,0) moves the real points by
            // (2,1,0).
            MovePoints(topoPoints, previewPoint - firstPoint);
        }
        finally
        {
            // Releases the preview copy whether the session finished, was cancelled or threw.
            _copiedElem = null;
        }
    }

    private void ResetCreaseFromDocument()
    {
        using var trans = new Transaction(_doc);
        trans.Start("_creaseManager.ResetFromDocument();");

        _creaseManager.ResetFromDocument();

        trans.Commit();
    }

    /// <summary>
    /// Moves the real points, then rebases the crease manager on the environment creases and
    /// reloads it from the document in its own transaction; the undo step is added last, after both
    /// changes are in place.
    /// </summary>
    private void MovePoints(IList<ITopoPoint> topoPoints, XYZ vector)
    {
        _topoManager.MovePoints(topoPoints, vector);

        using (var trans = new Transaction(_doc))
        {
            trans.Start("_creaseManager.RebaseCreases");

            _creaseManager.RebaseCreases(_topoManager.GetEnvCreases());

            _creaseManager.ResetFromDocument();

            trans.Commit();
        }

        _undoRedoManager.AddToUndo();
    }

    private IList<ITopoPoint> GetTopoPoints()
    {
        var highlights = _highlightedTopoElementsManager.GetHighlightedElements();

        // Distinct keeps a point shared by several highlighted elements from being collected, and
        // so moved, more than once.
        return highlights.SelectMany(s => s.GetTopoPoints()).Distinct().ToList();
    }

    private XYZ StartPreviewMovingWithTrans(XYZ firstPoint, IList<ITopoPoint> topoPoints)
    {
        XYZ result;

        using (var trans = new Transaction(_doc))
        {
            // Temporary mode is switched on before the transaction starts and off after the
            // rollback, with its points removed, so preview points do not outlive the session.
            _temporaryPointsStorage.SetTemporaryMode(true);
            trans.Start("Start preview moving");

            result = StartPreviewMoving(firstPoint, topoPoints);

            // The view is saved before the rollback and restored after it, so navigation done
            // during the preview is kept when the preview edits are discarded.
            _viewNavigator.Save(_uiApp.ActiveUIDocument);

            // Rolling back discards every preview edit to the document; only the returned point
            // carries the result out.
            trans.RollBack();

            _viewNavigator.Restore();

            _temporaryPointsStorage.SetTemporaryMode(false);
            _temporaryPointsStorage.RemoveTemporaryPoints();
        }

        return result;
    }

    private void StartTimer()
    {
        // One-shot 10 ms timer; polling continues by creating a new timer on each tick rather than
        // through AutoReset.
        var timer = new Timer
        {
            AutoReset = false,
            Interval  = 10
        };

        timer.Elapsed += OnTimerElapsed;

        timer.Start();
    }

    private void OnLeftMouseUp()
    {
        _isLeftMouseUp = true;
    }

    /// <summary>
    /// Runs on a timer thread, not the Revit UI thread; while the left button is held it
    /// reschedules itself, and on release it sends one simulated push and drop.
    /// </summary>
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        if (IsLeftMouseButtonPressed())
        {
            StartTimer();
        }
        else
        {
            _clickSimulator.SimulatePush();
            _clickSimulator.SimulateDrop();
        }
    }

    private void PositionChanged(XYZ newPosition)
    {
        // The lock serialises overlapping calls so that one step finishes its vector and point
        // updates before the next step reads them.
        lock (_lockObject)
        {
            // The cursor position is projected along the active view direction onto the sketch
            // plane; if there is no hit, the update is ignored.
            var intersection = _sketchPlaneManager.IntersectRayWithPlane(newPosition,
                                                                         _uiApp.ActiveUIDocument
                                                                               .ActiveGraphicalView.ViewDirection);

            if (intersection == null)
            {
                return;
            }

            var moveVector = intersection - _firstPoint;

            //decreasing touching recalcualtion
            if (moveVector.GetLength() < Constants.TOUCH_ERROR)
            {
                return;
            }

            // Points are wrapped as TopoPoint values at their current positions so the copy can
            // find and shift them. Example: anchor (0,0,0) and hit (1,2,0) move them by (1,2,0),
            // and the anchor becomes (1,2,0).
            _copiedElem.MovePoints(_currentPoints.Select(s => new TopoPoint(_doc, s, false)).Cast<ITopoPoint>().ToList(),
                                   moveVector);

            _firstPoint = intersection;

            _creaseManager.RebaseCreases(_copiedElem.GetCreases());

            _uiApp.ActiveUIDocument.UpdateAllOpenViews();

            _doc.Regenerate();
            // Current positions are shifted last, so the next call finds the points where this
            // step left them.
            _currentPoints = _currentPoints.Select(s => s + moveVector).ToList();
        }
    }

    private void Init(UIApplication uiApplication)
    {
        _uiApp = uiApplication;
        _doc   = uiApplication.ActiveUIDocument.Document;

        // Edge data is blocked and edges are forced visible for the whole session.
        _visualisationManager.BlockData(BufferType.Edges, true);

        _visualisationManager.SetForceShowEdges(true);

        _selection = uiApplication.ActiveUIDocument.Selection;

        // The active topo element must be a TriangulationTopoElement; otherwise the as-cast yields
        // null and Copy throws.
        _copiedElem =
            (_topoManager.GetTopoElement() as TriangulationTopoElement).Copy() as TriangulationTopoElement;

        _copiedElem.UpdatePointsInGeneral = false;

        // Flags are reset here so no state from an earlier Start call carries over.
        _isLeftMouseUp = false;
        _isFinish      = false;
    }

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    public static bool IsLeftMouseButtonPressed()
    {
        // The high bit (0x8000) of GetAsyncKeyState is set while the key is down at the moment of
        // the call; the short is sign-extended to int, but the mask keeps only that bit.
        return (GetAsyncKeyState(VK_LBUTTON) & 0x8000) > 0;
    }

    /// <summary>
    /// Win32 virtual-key code of the left mouse button.
    /// </summary>
    public static int VK_LBUTTON = 0x01;
}

/*
 * Lets the user pick faces in the active Revit document one after another and aligns the
 * highlighted topography points under each face's footprint onto it. Align captures the active
 * document, then a loop reads the shared PostAction state on each pass: CheckCurrent prompts for a
 * face, Undo and Redo replay history, and any other value ends the loop. Each picked face is
 * expanded into faces by the face collector, and their plan rectangle selects candidate points.
 * Only points that belong to currently highlighted elements reach the aligner. A successful
 * alignment refreshes preview creases inside its own transaction and then records an undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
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

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS;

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
    /// Set by InitVariables on every Align call; the selection methods read them, so InitVariables
    /// must run before the loop starts.
    /// </summary>
    private UIDocument _uiDoc;
    private Document _doc;

    public PointsAlignManager(IFiltersFactory filtersFactory,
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
        _undoRedoManager = undoRedoManager;
        _creaseManager = creaseManager;
        _rectangleCreator = rectangleCreator;
        _pointsAligner = pointsAligner;
        _topoPointsCollector = topoPointsCollector;
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
        _currentState = currentState;
    }

    /// <summary>
    /// Blocks until the selection loop ends, which happens only when PostAction holds a value other
    /// than CheckCurrent, Undo or Redo.
    /// </summary>
    public void Align(UIApplication uiApplication)
    {
        InitVariables(uiApplication);
        StartMainSelection();
    }

    private void InitVariables(UIApplication uiApplication)
    {
        _uiDoc = uiApplication.ActiveUIDocument;
        _doc = uiApplication.ActiveUIDocument.Document;

        // The face collector is initialized with the current document before any pick uses it.
        _alignPointsFaceCollector.Init(_doc);
    }

    private void StartMainSelection()
    {
        // Loops while a face pick, Undo or Redo was handled; Undo and Redo reset PostAction to
        // CheckCurrent, so the next pass prompts for a face again. Every other state ends the loop.
        while (StartSingleSelection() is false)
        {
        }
    }

    private bool StartSingleSelection()
    {
        PostAction postAction = _currentState.PostAction;

        switch (postAction)
        {
            // One pick is handled per call and returns false, so the loop re-checks the state and
            // either prompts again or handles the requested action.
            case PostAction.CheckCurrent:
                return StartPointsAlignment();
            case PostAction.StartRectangleSelection:
                return true;
            case PostAction.StartPickObjectSelection:
                return true;
            case PostAction.Undo:
                Undo();
                return false;
            case PostAction.Redo:
                Redo();
                return false;
            case PostAction.FinishWithSucceed:
                return true;
            case PostAction.FinishWithAbort:
                return true;
            default:
                return true;
        }
    }

    private void Undo()
    {
        _undoRedoManager.UndoLast();

        // Resetting to CheckCurrent makes the next loop pass prompt for another face instead of
        // repeating the undo.
        IoCContainer.CurrentState.PostAction = PostAction.CheckCurrent;
    }

    private void Redo()
    {
        _undoRedoManager.RedoLast();

        // Same reset as Undo, so one Redo request replays a single step before picking resumes.
        IoCContainer.CurrentState.PostAction = PostAction.CheckCurrent;
    }

    private bool StartPointsAlignment()
    {
        Reference reference = GetReference();
        // A null reference comes from a cancelled or failed pick, and returning false lets the
        // loop re-read PostAction, which GetReference may have changed to FinishWithAbort.
        if (reference == null)
        {
            return false;
        }
        ProceedReference(reference);

        // Returning false sends control back to the state check, which prompts again while the
        // state is still CheckCurrent.
        return false;
    }

    private void ProceedReference(Reference reference)
    {
        IList<Face> faces = _alignPointsFaceCollector.GetFaces(reference);
        // A pick that yields no usable faces is skipped without changes.
        if (faces == null || faces.Any() is false)
        {
            return;
        }
        IList<ITopoPoint> points = GetPoints(faces);
        // When the aligner reports no change, the creases and the undo history are left untouched.
        if (_pointsAligner.Align(points, faces) is false)
        {
            return;
        }
        // Creases are refreshed before AddToUndo, so the recorded undo step comes after the crease
        // update.
        UpdatePreviewCreases();
        _undoRedoManager.AddToUndo();
    }

    private void UpdatePreviewCreases()
    {
        // Crease updates modify the document, so they run inside a transaction that is committed
        // and then disposed.
        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start("Update creases");
            _creaseManager.UpdatePreviewCreases();
            transaction.Commit();
        } 
    }

    private IList<ITopoPoint> GetPoints(IList<Face> faces)
    {
        Rectangle rectangle = GetRectangle(faces);

        IList<IHighlightElement> highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
        // A hash set makes each membership test in the filter below a lookup rather than a scan
        // over every highlighted element.
        var highlightedPoints = highlightedElements.SelectMany(s => s.GetTopoPoints()).ToHashSet();
        // The rectangle test ignores elevation, so a point qualifies by its plan position alone.
        // Of those, only highlighted points are kept: with A, B and C inside the rectangle and
        // only A and C highlighted, A and C are returned.
        return _topoPointsCollector.GetTopoPointsInsideRectangleForgetElevation(rectangle)
            .Where(x => highlightedPoints.Contains(x)).ToList();
    }

    private bool IsConnectedToHighlightedCrease(ITopoPoint topoPoint)
    {
        Rectangle rectangle = _rectangleCreator.GetRectangle(topoPoint.XYZPoint, 0.0001);
        IList<EnvCrease> creases = _creaseManager.GetCreasesIntersectRectangle(rectangle);
        return creases.SelectMany(s => s.GetTopoPoints()).ToHashSet().Contains(topoPoint);
    }

    private Rectangle GetRectangle(IList<Face> faces)
    {
        return _rectangleCreator.GetRectangle(faces);
    }

    private Reference? GetReference()
    {
        try
        {
            // The prompt text is fetched through the multi-language manager on every pick.
            var multilangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            string text = multilangManager.GetValue(MultiLangKey.AlignPoints); 
            // Only faces the add-faces filter accepts can be picked. The call blocks until the
            // user picks, and a cancelled pick surfaces as an exception.
            return _uiDoc.Selection.PickObject(ObjectType.Face, _filtersFactory.GetAddFacesSelectionFilter(_uiDoc),
                text);
        }
        catch (System.Exception)
        {
            // Only an unchanged CheckCurrent becomes FinishWithAbort. A state set elsewhere during
            // the pick, such as Undo or Redo, is kept so the loop handles it on its next pass.
            if (_currentState.PostAction.Equals(PostAction.CheckCurrent))
            {
                _currentState.PostAction = PostAction.FinishWithAbort;
            }

            return null;
        }
    }
}

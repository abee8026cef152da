/*
 * Runs the interactive Revit loop that adds lines or points to a topography. It works as a state
 * machine driven by _currentState.PostAction: each pass of StartSingleSelectionInLoop runs one
 * action (object or rectangle pick, prehighlight, CAD pick and layer window, insert, undo, redo)
 * and then pushes the line and point counts to the view. The actions share the selection manager's
 * highlighted elements, _lastReference and _cadReference. SetIniState must run before the loop so
 * the cached document handles exist. Every document change is wrapped in its own transaction, and
 * _temporaryPointsStorage.UpdateAll() is called after each commit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using Transaction = Autodesk.Revit.DB.Transaction;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.LoggerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS;

internal class AddLinesSelectionProvider : IAddLinesSelectionProvider
{
    private readonly IHooksOrganiser _hooksOrganiser;
    private readonly ICurrentState _currentState;
    private readonly ISoundsManager _soundsManager;
    private readonly IClickSimulator _clickSimulator;
    private readonly IFiltersFactory _filtersFactory;
    private readonly IBoundingBoxIntersector _boundingBoxIntersector;
    private readonly ISelectionManager _selectionManager;
    private readonly IPreselectionSetManager _preselectionSetManager;
    private readonly IViewModelManager _viewModelManager;
    private readonly ITopoManager _topoManager;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly ILogger _logger;
    private readonly ICreaseManager _creaseManager;
    private readonly IInsertCadLayersWindow _insertCadLayersWindow;
    private readonly ICadSelector _cadSelector;
    private readonly ICadElementsManager _cadElementsManager;
    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;
    private readonly IHighlightActionManager _highlightActionManager;

    /// <summary>
    /// Revit handles filled by InitiateVariables. They stay null until SetIniState runs, so every
    /// transaction and pick in this class depends on that call coming first.
    /// </summary>
    private Selection _selection;
    private Document _doc;
    private UIDocument _uidoc;
    private UIApplication _uiApp;

    /// <summary>
    /// Reference returned by the most recent successful PickObject. PrehighlightNextSet and
    /// CheckCurrent work from it, so they only make sense after at least one object pick.
    /// </summary>
    private Reference _lastReference;
    /// <summary>
    /// Import or link instance chosen in SelectCad. The layers window, the hide and rehide calls
    /// and the CAD name label all read it.
    /// </summary>
    private Reference _cadReference;

    public AddLinesSelectionProvider(IHooksOrganiser hooksOrganiser, ICurrentState currentState,
        ISoundsManager soundsManager, IClickSimulator clickSimulator, IFiltersFactory filtersFactory,
        IBoundingBoxIntersector boundingBoxIntersector, ISelectionManager selectionManager,
        IPreselectionSetManager preselectionSetManager, IViewModelManager viewModelManager,
        ITopoManager topoManager, IUndoRedoManager undoRedoManager,
        IFinishWithoutInsertMessage finishWithoutInsertMessage, IViewChangeManager viewChangeManager,
        IMainViewModelManager mainViewModelManager, ILogger logger, ICreaseManager creaseManager,
        IInsertCadLayersWindow insertCadLayersWindow, ICadSelector cadSelector,
        ICadElementsManager cadElementsManager, ICurveDrawerEditSketch curveDrawerEditSketch,
        ITemporaryPointsStorage temporaryPointsStorage, IHighlightActionManager highlightActionManager)
    {
        _hooksOrganiser = hooksOrganiser;
        _currentState = currentState;
        _soundsManager = soundsManager;
        _clickSimulator = clickSimulator;
        _filtersFactory = filtersFactory;
        _boundingBoxIntersector = boundingBoxIntersector;
        _selectionManager = selectionManager;
        _preselectionSetManager = preselectionSetManager;
        _viewModelManager = viewModelManager;
        _topoManager = topoManager;
        _undoRedoManager = undoRedoManager;
        _finishWithoutInsertMessage = finishWithoutInsertMessage;
        _viewChangeManager = viewChangeManager;
        _mainViewModelManager = mainViewModelManager;
        _logger = logger;
        _creaseManager = creaseManager;
        _insertCadLayersWindow = insertCadLayersWindow;
        _cadSelector = cadSelector;
        _cadElementsManager = cadElementsManager;
        _curveDrawerEditSketch = curveDrawerEditSketch;
        _temporaryPointsStorage = temporaryPointsStorage;
        _highlightActionManager = highlightActionManager;
    }

    /// <summary>
    /// Puts the tool into a clean start state. Variables are cached before anything else because
    /// later steps use the UI document. PostAction None makes the first loop pass start an object
    /// pick, and both counters and the highlight list start at zero.
    /// </summary>
    private void SetIniState(UIApplication uiApplication)
    {
        InitiateVariables(uiApplication);
        RegisterHooks();

        _currentState.PostAction = PostAction.None;
        _currentState.SelectionMode = SelectionMode.None;
        _soundsManager.Mute();
        _currentState.EscSender = EscSender.None;
        _preselectionSetManager.Init();
        _viewModelManager.AddLinesSetNumberOfLines(0);
        _viewModelManager.AddLinesSetNumberOfPoints(0);
        _selectionManager.Init();
        _selectionManager.ResetHighlightedElements();
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
    }

    private void InitiateVariables(UIApplication uiApplication)
    {
        _selection = uiApplication.ActiveUIDocument.Selection;
        _doc = uiApplication.ActiveUIDocument.Document;
        _uidoc = uiApplication.ActiveUIDocument;
        _uiApp = uiApplication;
    }

    private void RegisterHooks() => _hooksOrganiser.Register(true);
    private void UnregisterHooks() => _hooksOrganiser.Unregister();

    /// <summary>
    /// Repeats single actions until one returns true. That happens for FinishWithAbort,
    /// FinishWithSucceed and Zero, or from SelectCad when its pick ends while a finish state is
    /// set. Counts are refreshed after every pass, including the last.
    /// </summary>
    private void StartSingleSelectionInLoop()
    {
        bool isFinished;
        do
        {
            isFinished = StartSingleSelection();
            SetDataToView();
        } while (!isFinished);


        // In edit-sketch mode the highlights, preview and CAD mode are left as they are.
        if (IsInSketchMode())
        {
            return;
        }

        CheckForInsertPreviewPoints();
        UnhighlightAll();
        SetIniCadSelectionMode();
    }

    private bool IsInSketchMode() => _curveDrawerEditSketch.IsInEditSketchMode();

    private void SetIniCadSelectionMode()
    {
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
    }

    /// <summary>
    /// Offers to insert highlighted preview points that were never inserted. It does nothing when
    /// the finish state is FinishWithSucceed (read through the container's CurrentState), when
    /// nothing is highlighted, or when the message returns false.
    /// </summary>
    private void CheckForInsertPreviewPoints()
    {
        if (IoCContainer.CurrentState.PostAction.Equals(PostAction.FinishWithSucceed))
        {
            return;
        }

        if (!_selectionManager.GetHighlightedElements().Any())
        {
            return;
        }

        if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.TopoPoint))
        {
            return;
        }

        // InsertPoints resets PostAction to None. Restoring the saved value keeps the loop's exit
        // reason, for example FinishWithAbort, from being overwritten.
        PostAction postActionBackup = _currentState.PostAction;
        InsertPoints();
        _currentState.PostAction = postActionBackup;
    }

    /// <summary>
    /// All highlights are removed inside one transaction. The list is cleared afterwards so later
    /// counts and inserts see no elements.
    /// </summary>
    private void UnhighlightAll()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Unhighlight previous AddLines Preview.");
        foreach (IHighlightElement highlightElement in _selectionManager.GetHighlightedElements())
        {
            highlightElement.Unhighlight();
        }

        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();

        _selectionManager.ResetHighlightedElements();
    }


    /// <summary>
    /// The line count is the number of highlighted entries. The point count is the total across all
    /// highlighted elements, so two elements with 3 and 4 points show 7.
    /// </summary>
    private void SetDataToView()
    {
        _viewModelManager.AddLinesSetNumberOfLines(_selectionManager.GetHighlighted().Count);
        _viewModelManager.AddLinesSetNumberOfPoints(GetTopoPoints().Count);
    }

    /// <summary>
    /// Maps the current PostAction to one action; the bool answers whether the loop should stop.
    /// None is handled like StartPickObjectSelection, so an idle state always goes back to picking.
    /// IncreaseCounter only resets to None and loops again. Any value not listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private bool StartSingleSelection()
    {
        PostAction postAction = _currentState.PostAction;
        switch (postAction)
        {
            case PostAction.StartRectangleSelection:
                return StartPickRectangularSelectionWithTrans();
            case PostAction.None:
            case PostAction.StartPickObjectSelection:
                return StartPickObjectSelectionWithTrans();
            case PostAction.PreHighlightNextSet:
                return PrehighlightNextSetWithTrans();
            case PostAction.CheckCurrent:
                return CheckCurrentWithTrans();
            case PostAction.UnhighlightPreviousSet:
                return UnhighlightPreviousSetWithTrans();
            case PostAction.FinishWithAbort:
            case PostAction.FinishWithSucceed:
            case PostAction.Zero:
                return true;
            case PostAction.RecalculatePoints:
                return RecalculatePointsWithTrans();
            case PostAction.InsertPoints:
                return InsertPoints();
            case PostAction.UndoPoints:
                return UndoPoints();
            case PostAction.Redo:
                return Redo();
            case PostAction.IncreaseCounter:
                _currentState.PostAction = PostAction.None;
                return false;
            case PostAction.ShowCadSelectionLayersView:
                return ShowCadSelectionLayersView();
            case PostAction.SelectCad:
                return SelectCad();
            case PostAction.ResetCad:
                return ResetCad();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Hides every element of the chosen CAD instance in its own transaction, then refreshes the
    /// temporary points.
    /// </summary>
    private void HideAllCadElementsWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("HideAllCadElements");
        _cadElementsManager.HideAllElements(_cadReference);
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
    }


    /// <summary>
    /// Leaves CAD display mode. Pending preview points are offered for insertion and cleared before
    /// the CAD elements are hidden, and the mode returns to Select.
    /// </summary>
    private bool ResetCad()
    {
        CheckForInsertPreviewPoints();
        UnhighlightAll();
        HideAllCadElementsWithTrans();
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
        _currentState.PostAction = PostAction.None;

        return false;
    }

    /// <summary>
    /// Opens the layer window for the chosen CAD instance after dealing with any pending preview.
    /// PostAction is reset before the result is checked, so both outcomes continue the loop with an
    /// object pick.
    /// </summary>
    private bool ShowCadSelectionLayersView()
    {
        CheckForInsertPreviewPoints();
        UnhighlightAll();
        bool isSuccess = _insertCadLayersWindow.Show(_uiApp, _cadReference);
        _currentState.PostAction = PostAction.None;
        // When Show returns false, the mode goes back to Select and no CAD elements are rehidden.
        if (!isSuccess)
        {
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
            return false;
        }

        // On success the mode becomes Show, the name label is set, and RehideElements runs in a
        // transaction for the chosen instance.
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Show);
        SetSelectedCadNameToWindow();
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("HideAllCadElements");
        _cadElementsManager.RehideElements(_cadReference);
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    /// <summary>
    /// The label holds at most 15 characters. A 20-character type name keeps its first 15, while a
    /// 4-character name is kept whole because Math.Min yields 4.
    /// </summary>
    private void SetSelectedCadNameToWindow()
    {
        string importInstanceName = GetImportInstance();
        int length = Math.Min(15, importInstanceName.Length);
        string name = importInstanceName.Substring(0, length);
        _viewModelManager.AddLinesSetCadName(name);
    }

    /// <summary>
    /// Returns the type name of the chosen element. For a RevitLinkInstance, the reference is
    /// converted with CreateReferenceInLink and resolved in the linked document, so the type name
    /// comes from the element inside the link rather than from the link instance.
    /// </summary>
    private string GetImportInstance()
    {
        Element element = _doc.GetElement(_cadReference);
        if (element is not RevitLinkInstance linkInstance)
        {
            return _doc.GetElement(element.GetTypeId()).Name;
        }


        Document linkedDoc = linkInstance.GetLinkDocument();
        Element linkElement = linkedDoc.GetElement(_cadReference.CreateReferenceInLink());
        return linkedDoc.GetElement(linkElement.GetTypeId()).Name;
    }

    /// <summary>
    /// The mode shows Selecting while the CAD pick is active. A null reference means no CAD was
    /// chosen.
    /// </summary>
    private bool SelectCad()
    {
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Selecting);
        Reference reference = _cadSelector.Select();

        if (reference is null)
        {
            // If a finish state was set while picking, returning true ends the loop. Otherwise the
            // state resets to an object pick with the mode back at Select.
            if (_currentState.PostAction.Equals(PostAction.FinishWithSucceed) ||
                _currentState.PostAction.Equals(PostAction.FinishWithAbort))
            {
                return true;
            }

            _currentState.PostAction = PostAction.None;
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
            return false;
        }

        // Storing the reference and setting ShowCadSelectionLayersView makes the next loop pass
        // open the layer window.
        _cadReference = reference;
        _currentState.PostAction = PostAction.ShowCadSelectionLayersView;
        return false;
    }

    /// <summary>
    /// PostAction is reset before redoing, so the loop resumes picking whatever RedoLast does.
    /// </summary>
    private bool Redo()
    {
        _currentState.PostAction = PostAction.None;
        _undoRedoManager.RedoLast();
        return false;
    }

    /// <summary>
    /// When CAD elements are shown, highlights are cleared and the CAD is hidden before undo, so
    /// undo runs with the CAD view back in Select mode.
    /// </summary>
    private bool UndoPoints()
    {
        _currentState.PostAction = PostAction.None;
        if (_viewModelManager.GetAddLinesCadSelectionMode().Equals(AddLineSelectionCadMode.Show))
        {
            UnhighlightAll();
            HideAllCadElementsWithTrans();
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.Select);
        }

        _undoRedoManager.UndoLast();
        return false;
    }


    /// <summary>
    /// Inserts the current preview either as split lines or as plain points, depending on the view
    /// option. Afterwards it clears highlights, refreshes the preview creases and calls AddToUndo.
    /// It returns false, so inserting never ends the loop by itself.
    /// </summary>
    private bool InsertPoints()
    {
        if (_viewModelManager.AddLinesIsInsertAsSplitLines())
        {
            InsertSplitLines();
        }
        else
        {
            InsertTopoPoints();
        }

        UnhighlightAll();
        _selectionManager.ResetHighlightedElements();
        _currentState.PostAction = PostAction.None;
        UpdatePreview();
        _undoRedoManager.AddToUndo();
        return false;
    }


    /// <summary>
    /// Curves are built separately for each highlighted element, so no segment joins the last point
    /// of one element to the first point of the next. The points of all elements are then
    /// flattened, cloned and added to the topography before the curves are inserted as creases.
    /// </summary>
    private void InsertSplitLines()
    {
        IList<Curve> curves = _selectionManager.GetHighlightedElements().Select(s => s.GetTopoPoints())
            .SelectMany(topoPoints => CreateLines(topoPoints)).ToList();


        IList<ITopoPoint> topoPoints = _selectionManager.GetHighlightedElements().Select(s => s.GetTopoPoints())
            .SelectMany(s => s).ToList();

        topoPoints = ClonePoints(topoPoints);
        _topoManager.AddTopoPointsToTopo(topoPoints);
        _topoManager.InsertCurvesAsCreases(curves, false);
    }

    /// <summary>
    /// Connects consecutive points, so n points give up to n−1 segments, and fewer than two points
    /// give an empty list. Segments shorter than the application's ShortCurveTolerance are skipped,
    /// because Line.CreateBound rejects curves that short. For points A, B, C with B–C below
    /// tolerance, only A–B is returned.
    /// </summary>
    private IList<Curve> CreateLines(IList<ITopoPoint> topoPoints)
    {
        List<Curve> lines = new List<Curve>();
        double tolerance = _doc.Application.ShortCurveTolerance;
        for (int Index = 0; Index < topoPoints.Count - 1; Index++)
        {
            ITopoPoint p1 = topoPoints[Index];
            ITopoPoint p2 = topoPoints[Index + 1];

            if (p1.XYZPoint.DistanceTo(p2.XYZPoint) < tolerance)
            {
                continue;
            }

            lines.Add(Line.CreateBound(p1.XYZPoint, p2.XYZPoint));
        }

        return lines;
    }

    /// <summary>
    /// Returns only the Curve objects found directly in the element's geometry with default
    /// Options. Geometry nested in instances is not expanded.
    /// </summary>
    private IList<Curve> GetCurvesFromElement(Element element)
    {
        IList<Curve> curves = element.get_Geometry(new Options()).OfType<Curve>().ToList();
        return curves;
    }

    /// <summary>
    /// Clones every highlighted point and adds the clones to the topography, without creating any
    /// crease lines.
    /// </summary>
    private void InsertTopoPoints()
    {
        IList<ITopoPoint> topoPoints = GetTopoPoints();
        topoPoints = ClonePoints(topoPoints);
        _topoManager.AddTopoPointsToTopo(topoPoints);
    }

    /// <summary>
    /// Rebuilds the preview creases in a transaction, then refreshes the temporary points.
    /// </summary>
    private void UpdatePreview()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Update AddLines preview.");
        _creaseManager.UpdatePreviewCreases();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
    }

    /// <summary>
    /// ToList runs before Commit, so every lazy Clone call happens while the transaction is open.
    /// Without ToList, the clones would be created only when the caller enumerated the result,
    /// outside the transaction.
    /// </summary>
    private IList<ITopoPoint> ClonePoints(IList<ITopoPoint> topoPoints)
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Create AddLines wheel points.");
        List<ITopoPoint> points = topoPoints.Select(s => s.Clone()).ToList();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return points;
    }

    /// <summary>
    /// Flattens the points of all highlighted elements in selection order. The result is empty when
    /// nothing is highlighted.
    /// </summary>
    private IList<ITopoPoint> GetTopoPoints()
    {
        IList<IHighlightElement> highlightElements = _selectionManager.GetHighlightedElements();
        return highlightElements.Select(s => s.GetTopoPoints()).SelectMany(s => s).ToList();
    }

    /// <summary>
    /// Like the other WithTrans wrappers, this runs the step in one transaction, refreshes
    /// temporary points after the commit and returns false so the loop continues.
    /// </summary>
    private bool RecalculatePointsWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Recalculate Options");
        RecalculatePoints();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    /// <summary>
    /// Recomputes the points of every highlighted element, then sends the loop back to picking.
    /// </summary>
    private void RecalculatePoints()
    {
        foreach (IHighlightElement highlightElement in _selectionManager.GetHighlightedElements())
        {
            highlightElement.RecalculatePoints();
        }

        _currentState.PostAction = PostAction.None;
    }

    private bool UnhighlightPreviousSetWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Unhighlight previous AddLines midpoint.");
        UnhighlightPreviousSet();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    private bool CheckCurrentWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Check AddLines current");
        CheckCurrent();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    private bool PrehighlightNextSetWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Prehighlight AddLines next set");
        PrehighlightNextSet();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    private bool StartPickObjectSelectionWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Pick AddLines Object ");
        StartPickObjectSelection();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    private bool StartPickRectangularSelectionWithTrans()
    {
        using Transaction transaction = new Transaction(_doc);
        transaction.Start("Pick AddLines Objects ");
        StartPickRectangularSelection();
        transaction.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    /// <summary>
    /// SelectionMode is RectanglePick only while PickElementsByRectangle blocks, and it returns to
    /// None afterwards or on any exception.
    /// </summary>
    private void StartPickRectangularSelection()
    {
        try
        {
            _currentState.SelectionMode = SelectionMode.RectanglePick;
            _logger.Append($"Force Highlight {_currentState.PickObjectCycleNumber}");
            IList<Element> elements = _selection.PickElementsByRectangle(
                _filtersFactory.GetAddLinesSelectionFilter(_uidoc,
                    _viewModelManager.GetAddLinesCadSelectionMode()));
            _logger.Append($"Toggle {_currentState.PickObjectCycleNumber}");
            _currentState.SelectionMode = SelectionMode.None;

            HighlightAction highlightAction = _currentState.HighlightAction;
            // When no highlight action is pending, the filtered pick result is replaced by the
            // elements whose bounding boxes fall under the screen rectangle recorded by the hooks.
            if (highlightAction.Equals(HighlightAction.None))
            {
                (System.Drawing.Point, System.Drawing.Point) points = _hooksOrganiser.GetRectanglePoints();
                elements = _boundingBoxIntersector.GetUnderRectangle(_uidoc.ActiveGraphicalView, points);
            }

            // In ViewingOnly main mode every hit is force-highlighted, whatever the current
            // highlight action.
            _selectionManager.ProcessHighlightingReferences(elements.Select(s => new Reference(s)).ToList(),
                _currentState.MainSelectionMode.Equals(MainSelectionMode.ViewingOnly)
                    ? HighlightAction.ForceHighlight
                    : _currentState.HighlightAction);
            _currentState.PostAction = PostAction.None;
        }
        catch (Exception)
        {
            // Any failure, including a cancelled rectangle, only resets the state, so the next
            // pass starts an object pick.
            _logger.Append($"Rectangle Pick exception {_currentState.PickObjectCycleNumber}");
            _currentState.SelectionMode = SelectionMode.None;
            _currentState.PostAction = PostAction.None;
        }
    }

    /// <summary>
    /// PickObject blocks until the user clicks a point on an element accepted by the filter for the
    /// current CAD mode. On success the cycle number is increased twice; on cancel or error it is
    /// increased once.
    /// </summary>
    private void StartPickObjectSelection()
    {
        try
        {
            _currentState.SelectionMode = SelectionMode.ObjectPick;
            HighlightAction highlightAction;

            _logger.Append($"Backup {_currentState.PickObjectCycleNumber}");

            _lastReference = _selection.PickObject(ObjectType.PointOnElement, _filtersFactory.GetAddLinesSelectionFilter(_uidoc,
                _viewModelManager.GetAddLinesCadSelectionMode()));

            _currentState.PickObjectCycleNumber++;
            _logger.Append($"Increment  {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;
            _currentState.SelectionMode = SelectionMode.None;

            // If PostAction was changed while the pick was open, the click is not processed and
            // that PostAction is left for the next loop pass. This covers FinishWithSucceed,
            // StartPickObjectSelection and PreHighlightNextSet.
            if (_currentState.PostAction.Equals(PostAction.FinishWithSucceed))
            {
                return;
            }

            if (_currentState.PostAction is PostAction.StartPickObjectSelection or PostAction.PreHighlightNextSet)
            {
                return;
            }

            // The highlight action is read from the manager only after the pick, so it reflects
            // the state at click time. ViewingOnly still forces a highlight.
            highlightAction = _highlightActionManager.GetHighlightAction();

            _selectionManager.ProcessHighlightingReferences(new List<Reference>() { _lastReference },
                _currentState.MainSelectionMode.Equals(MainSelectionMode.ViewingOnly)
                    ? HighlightAction.ForceHighlight
                    : highlightAction);
            _currentState.PostAction = PostAction.None;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            _logger.Append($"Pick canceled {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;
            // A cancelled pick first tries to return to the previous view. If that returns false,
            // the tool's view is closed.
            if (!_viewChangeManager.SetPreviousView())
            {
                _mainViewModelManager.CloseView();
            }
        }
        catch (Exception)
        {
            _logger.Append($"Pick exception {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;
            _currentState.SelectionMode = SelectionMode.None;

            // Only an unexpected error in the idle state is turned into Zero with CleanPointsOnly
            // mode. Zero makes StartSingleSelection return true, which ends the loop.
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.None))
            {
                IoCContainer.CurrentState.PostAction = PostAction.Zero;
                IoCContainer.CurrentState.MainMode = MainMode.CleanPointsOnly;
            }
        }
    }


    /// <summary>
    /// Prehighlights the next set from the last picked reference, marks it as the same reference,
    /// and starts the multi-clicker. UnhighlightPreviousSet stops the clicker again.
    /// </summary>
    private void PrehighlightNextSet()
    {
        _selectionManager.ProcessPrehighlightNextSet(_uidoc, _lastReference);
        _currentState.IsReferenceSame = true;
        _clickSimulator.StartMultiClicker();
        _currentState.PostAction = PostAction.None;
    }

    /// <summary>
    /// PostAction is reset before the check. IsReferenceSame then holds the selection manager's
    /// answer for the last picked reference.
    /// </summary>
    private void CheckCurrent()
    {
        _currentState.PostAction = PostAction.None;
        _currentState.IsReferenceSame = _selectionManager.CheckCurrent(_lastReference);
    }

    /// <summary>
    /// Stops the multi-clicker that PrehighlightNextSet started before unchecking the previous set.
    /// </summary>
    private void UnhighlightPreviousSet()
    {
        _clickSimulator.StopMultiClicker();
        _selectionManager.UncheckPreviousSet();
        _currentState.PostAction = PostAction.None;
    }
}

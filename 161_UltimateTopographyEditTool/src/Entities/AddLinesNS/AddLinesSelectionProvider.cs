/*
 * Runs the add-lines interaction in Revit as a loop driven by the shared current state's
 * PostAction. Each pass dispatches to one handler that picks, highlights, recalculates, inserts,
 * undoes or handles a CAD import; the handler sets the next PostAction and returns true only when
 * the loop should end. Handlers that change the model wrap the work in a Revit Transaction and
 * refresh the temporary point storage after commit. The selection manager's highlighted elements
 * are the working set: their counts go to the view model after every pass, and their topo points
 * can be inserted into the topography before everything is unhighlighted.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Drawing;
using System;
using System.Collections;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Element = Autodesk.Revit.DB.Element;
using ObjectType = Autodesk.Revit.UI.Selection.ObjectType;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS.CadElementsManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.PreselectionSetManagerNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.HighlightActionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.LoggerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.ClickSimulatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksOrganiserNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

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
    public AddLinesSelectionProvider(IHooksOrganiser hooksOrganiser, ICurrentState currentState, ISoundsManager soundsManager, IClickSimulator clickSimulator, IFiltersFactory filtersFactory, IBoundingBoxIntersector boundingBoxIntersector, ISelectionManager selectionManager, IPreselectionSetManager preselectionSetManager, IViewModelManager viewModelManager, ITopoManager topoManager, IUndoRedoManager undoRedoManager, IFinishWithoutInsertMessage finishWithoutInsertMessage, IViewChangeManager viewChangeManager, IMainViewModelManager mainViewModelManager, ILogger logger, ICreaseManager creaseManager, IInsertCadLayersWindow insertCadLayersWindow, ICadSelector cadSelector, ICadElementsManager cadElementsManager, ICurveDrawerEditSketch curveDrawerEditSketch, ITemporaryPointsStorage temporaryPointsStorage, IHighlightActionManager highlightActionManager)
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
    /// Revit handles taken from the active UI document by InitiateVariables on every Start, so each
    /// run works on the document that is active at that moment.
    /// </summary>
    private Selection _selection;
    private Document _doc;
    private UIDocument _uidoc;
    private UIApplication _uiApp;

    /// <summary>
    /// _lastReference holds the last object picked with PickObject and is reused by CheckCurrent
    /// and PrehighlightNextSet; _cadReference is set by SelectCad and read by the layers window,
    /// the hide and rehide calls and the CAD name shown in the view.
    /// </summary>
    private Reference _lastReference;
    private Reference _cadReference;

    /// <summary>
    /// Sets the initial state, runs the selection loop until a handler finishes it, then releases
    /// the hooks.
    /// </summary>
    public void Start(UIApplication uiApp)
    {
        SetIniState(uiApp);
        StartSingleSelectionInLoop();
        UnregisterHooks();
    }

    private void SetIniState(UIApplication uiApplication)
    {
        InitiateVariables(uiApplication);
        RegisterHooks();
        // Starting at CheckCurrent makes the first pass of the loop run the check-current handler
        // rather than a pick.
        _currentState.PostAction = PostAction.CheckCurrent;
        _currentState.SelectionMode = SelectionMode.Reference;
        _soundsManager.Mute();
        _currentState.EscSender = EscSender.NotSet;
        _preselectionSetManager.Init();
        // Both counters are zeroed here because SetDataToView only refreshes them after a pass has
        // run.
        _viewModelManager.AddLinesSetNumberOfLines(0);
        _viewModelManager.AddLinesSetNumberOfPoints(0);
        _selectionManager.Init();
        _selectionManager.ResetHighlightedElements();
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
    }

    private void InitiateVariables(UIApplication uiApplication)
    {
        _selection = uiApplication.ActiveUIDocument.Selection;
        _uidoc = uiApplication.ActiveUIDocument;
        _doc = uiApplication.ActiveUIDocument.Document;
        _uiApp = uiApplication;
    }

    private void RegisterHooks()
    {
        _hooksOrganiser.Register(true);
    }

    private void UnregisterHooks()
    {
        _hooksOrganiser.Unregister();
    }

    /// <summary>
    /// Handlers return true only for FinishWithAbort, FinishWithSucceed and None, or from SelectCad
    /// when a cancelled CAD pick left a finish state. SetDataToView also runs after the final pass,
    /// so the view shows the counts the loop ended with.
    /// </summary>
    private void StartSingleSelectionInLoop()
    {
        bool isFinished;
        do
        {
            isFinished = StartSingleSelection();
            SetDataToView();
        } while (!isFinished);

        // In edit-sketch mode the method returns before the insert prompt and the unhighlighting,
        // so the highlighted elements stay as they are.
        if (IsInSketchMode())
            return;

        CheckForInsertPreviewPoints();

        UnhighlightAll();
        SetIniCadSelectionMode();
    }

    private bool IsInSketchMode()
    {
        return _curveDrawerEditSketch.IsInEditSketchMode();
    }

    private void SetIniCadSelectionMode()
    {
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
    }

    /// <summary>
    /// Three guards must pass before anything is inserted: the state is not FinishWithAbort, at
    /// least one element is highlighted, and the message returns true. InsertPoints always sets
    /// PostAction to CheckCurrent, so the earlier value is saved and written back; a finish state
    /// that led here is therefore not replaced.
    /// </summary>
    private void CheckForInsertPreviewPoints()
    {
        if (IoCContainer.CurrentState.PostAction.Equals(PostAction.FinishWithAbort))
            return;

        if (!_selectionManager.GetHighlightedElements().Any())
            return;

        if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.None))
            return;

        var curState = _currentState.PostAction;

        InsertPoints();
        _currentState.PostAction = curState;
    }
    /// <summary>
    /// All elements are unhighlighted inside one transaction. Temporary graphics are refreshed only
    /// after the commit, and the highlighted list is cleared last because the loop above still
    /// reads it.
    /// </summary>
    private void UnhighlightAll()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Unhighlight ALL Placed On Top Set");
        foreach (var highlightedElement in _selectionManager.GetHighlightedElements())
            highlightedElement.Unhighlight();

        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        _selectionManager.ResetHighlightedElements();
    }
    private void SetDataToView()
    {
        // The lines counter uses GetHighlighted, while the points counter flattens the topo points
        // of GetHighlightedElements. For example, highlighted elements with 3 and 4 points show 7
        // points.
        _viewModelManager.AddLinesSetNumberOfLines(_selectionManager.GetHighlighted().Count);
        _viewModelManager.AddLinesSetNumberOfPoints(GetTopoPoints().Count);
    }

    /// <summary>
    /// Any PostAction without a case here, such as AddToFence or RemoveFromFence, throws
    /// ArgumentOutOfRangeException out of the loop.
    /// </summary>
    private bool StartSingleSelection()
    {
        var postAction = _currentState.PostAction;
        switch (postAction)
        {
            case PostAction.StartPickObjectSelection:
                return StartPickObjectSelectionWithTrans();
            case PostAction.StartRectangleSelection:
                return StartPickRectangularSelectionWithTrans();
            case PostAction.FinishWithAbort:
                return true;
            case PostAction.FinishWithSucceed:
                return true;
            case PostAction.PreHighlightNextSet:
                return PrehighlightNextSetWithTrans();
            case PostAction.CheckCurrent:
                return CheckCurrentWithTrans();
            case PostAction.UnhighlightPreviousSet:
                return UnhighlightPreviousSetWithTrans();
            case PostAction.Recalculate:
                return RecalculatePointsWithTrans();
            case PostAction.StartInsertPoints:
                return InsertPoints();
            case PostAction.UndoPoints:
                return UndoPoints();
            case PostAction.None:
                return true;
            case PostAction.Redo:
                return Redo();
            case PostAction.SelectCad:
                return SelectCad();
            case PostAction.ShowCadSelectionLayersView:
                return ShowCadSelectionLayersView();
            case PostAction.StartResetCad:
                return ResetCad();
            // This case hides nothing itself; it only sends the next pass back to CheckCurrent.
            case PostAction.HideAllCadElements:
                _currentState.PostAction = PostAction.CheckCurrent;
                return false;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The insert prompt must run before UnhighlightAll, because the prompt reads the highlighted
    /// elements that UnhighlightAll clears. After that, the elements of the current CAD reference
    /// are hidden and the CAD mode is reset.
    /// </summary>
    private bool ResetCad()
    {
        CheckForInsertPreviewPoints();

        UnhighlightAll();
        HideAllCadElementsWithTrans();
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
        _currentState.PostAction = PostAction.CheckCurrent;
        return false;
    }
    private void HideAllCadElementsWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Hide all Cad Elements");

        _cadElementsManager.HideAllElements(_cadReference);

        trans.Commit();  
        _temporaryPointsStorage.UpdateAll();
    }
    /// <summary>
    /// Pending points are offered for insertion and the highlights are cleared before the window
    /// opens. If Show returns false, the CAD mode goes back to None. If it returns true, the mode
    /// becomes CadLayersPicked, the CAD name is shown and the elements are rehidden for the new
    /// layer choice. Either way the loop continues with CheckCurrent.
    /// </summary>
    private bool ShowCadSelectionLayersView()
    {
        CheckForInsertPreviewPoints();
        UnhighlightAll();


        if (!_insertCadLayersWindow.Show(_uiApp, _cadReference))
        {
            _currentState.PostAction = PostAction.CheckCurrent;
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
        }
        else
        {
            _currentState.PostAction = PostAction.CheckCurrent;
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.CadLayersPicked);
            SetSelectedCadNameToWindow();

            using var trans = new Transaction(_doc);
            trans.Start("AddLines: Rehide all elements for Cad layer after changes in CAD pannel occured");
            _cadElementsManager.RehideElements(_cadReference);
            trans.Commit();
            _temporaryPointsStorage.UpdateAll();
        }

        return false;
    }

    /// <summary>
    /// The displayed name is cut to at most 30 characters: a 45-character type name shows its first
    /// 30, and a 12-character name is shown whole because Math.Min picks 12.
    /// </summary>
    private void SetSelectedCadNameToWindow()
    {
        var importInstance = GetImportInstance();
        var stringDifferanceIndex = Math.Min(30, importInstance.Length);
        var stringPart = importInstance.Substring(0, stringDifferanceIndex);
        _viewModelManager.AddLinesSetCadName(stringPart);
    }
    /// <summary>
    /// For a Revit link, the reference is converted with CreateReferenceInLink, and both the
    /// element and its type name are read from the link document. Otherwise the type name comes
    /// from the host document.
    /// </summary>
    private string GetImportInstance()
    {
        var element = _doc.GetElement(_cadReference);
        if (element is RevitLinkInstance rvtLink)
        {
            var rvt = rvtLink.GetLinkDocument();
            var cadElement = rvt.GetElement(_cadReference.CreateReferenceInLink());
            return rvt.GetElement(cadElement.GetTypeId()).Name;
        }
        else
        {
            return _doc.GetElement(element.GetTypeId()).Name;
        }
    }
    /// <summary>
    /// The view shows the picking mode while the CAD selector runs. A null result ends the loop if
    /// the state was meanwhile set to a finish action; otherwise the CAD mode returns to None. A
    /// non-null result is stored, and the next pass opens the layers window.
    /// </summary>
    private bool SelectCad()
    {
        //Selection Mode
        _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.CadLayerPicking);

        var reference = _cadSelector.Select();

        if (reference == null)
        {
            if (_currentState.PostAction.Equals(PostAction.FinishWithAbort)
                || _currentState.PostAction.Equals(PostAction.FinishWithSucceed))
                return true;

            _currentState.PostAction = PostAction.CheckCurrent;
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
            return false;
        }

        _cadReference = reference;
        _currentState.PostAction = PostAction.ShowCadSelectionLayersView;

        return false;

    }

    /// <summary>
    /// PostAction is reset before RedoLast runs, so the next pass goes back to CheckCurrent after
    /// the redo.
    /// </summary>
    private bool Redo()
    {
        _currentState.PostAction = PostAction.CheckCurrent;
        _undoRedoManager.RedoLast();
        return false;
    }

    /// <summary>
    /// When CAD layers are picked, highlights are cleared and the CAD elements are hidden before
    /// the undo, and the mode returns to None.
    /// </summary>
    private bool UndoPoints()
    {
        _currentState.PostAction = PostAction.CheckCurrent;
        if (_viewModelManager.GetAddLinesCadSelectionMode().Equals(AddLineSelectionCadMode.CadLayersPicked))
        {
            UnhighlightAll();
            HideAllCadElementsWithTrans();
            _viewModelManager.SetAddLinesCadSelectionMode(AddLineSelectionCadMode.None);
        }
            
       
        _undoRedoManager.UndoLast();
        return false;
    }

    /// <summary>
    /// The view model chooses between plain topo points and split lines. The steps afterwards clear
    /// the highlights, refresh the preview creases and then record an undo step. Returning false
    /// keeps the loop running even when this is reached through the dispatcher.
    /// </summary>
    private bool InsertPoints()
    {
        if (!_viewModelManager.AddLinesIsInsertAsSplitLines())
            InsertTopoPoints();
        else
            InsertSplitLines();

        UnhighlightAll();
        _selectionManager.ResetHighlightedElements();
        _currentState.PostAction = PostAction.CheckCurrent;
        UpdatePreview();
        _undoRedoManager.AddToUndo();
        return false;
    }

    /// <summary>
    /// Each highlighted element keeps its own point list, so lines only join consecutive points of
    /// the same element. The curves are built from the original point positions, while the
    /// flattened points are cloned and added to the topography before the curves are inserted as
    /// creases with the flag false.
    /// </summary>
    private void InsertSplitLines()
    {
        var highlightedElement = _selectionManager.GetHighlightedElements();
        var topoPointList = highlightedElement.Select(s => s.GetTopoPoints()).ToList();

        var selectedCurves = topoPointList
           .SelectMany(CreateLines)
           .ToList();

        var splitCurvesTopoPointsDenormalized = topoPointList.SelectMany(s => s).ToList();

        var splitCurvesClonedTopoPoints = ClonePoints(splitCurvesTopoPointsDenormalized);

        _topoManager.AddTopoPointsToTopo(splitCurvesClonedTopoPoints);
        _topoManager.InsertCurvesAsCreases(selectedCurves, false);

    }

    /// <summary>
    /// A list of n points yields at most n-1 bound lines; an empty or one-point list yields none
    /// because the loop never runs. Pairs closer than Revit's ShortCurveTolerance are skipped,
    /// since Line.CreateBound rejects curves that short. For example, 4 points where the second and
    /// third coincide give 2 lines.
    /// </summary>
    private IList<Curve> CreateLines(IList<ITopoPoint> topoPoints)
    {
        var curves = new List<Curve>();

        var shortCurveTolerance = _doc.Application.ShortCurveTolerance;

        for (int i = 0; i < topoPoints.Count - 1; i++)
        {
            ITopoPoint p1 = topoPoints[i];
            ITopoPoint p2 = topoPoints[i + 1];

            if (p1.XYZPoint.DistanceTo(p2.XYZPoint) < shortCurveTolerance)
                continue;

            curves.Add(Line.CreateBound(p1.XYZPoint, p2.XYZPoint));
        }

        return curves;
    }

    /// <summary>
    /// Keeps only the top-level geometry objects that are curves; curves nested inside geometry
    /// instances are not returned.
    /// </summary>
    private IList<Curve> GetCurvesFromElement(Element element)
    {
        return element.get_Geometry(new Options())
            .OfType<Curve>()
            .ToList();
    }

    /// <summary>
    /// Points are flattened across all highlighted elements, cloned and then added to the
    /// topography.
    /// </summary>
    private void InsertTopoPoints()
    {
        var topoPoints = GetTopoPoints();
        _topoManager.AddTopoPointsToTopo(ClonePoints(topoPoints));
    }

    /// <summary>
    /// Preview creases are updated inside their own transaction, and temporary graphics are
    /// refreshed after the commit.
    /// </summary>
    private void UpdatePreview()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Update temporary graphic");
        _creaseManager.UpdatePreviewCreases();
        trans.Commit();
        _temporaryPointsStorage.UpdateAll();
    }

    /// <summary>
    /// The clones are made inside a committed transaction, and the temporary graphics are refreshed
    /// before the cloned list is returned.
    /// </summary>
    private IList<ITopoPoint> ClonePoints(IList<ITopoPoint> topoPoints)
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Update Points");
        var clonedTopoPoints = topoPoints
            .Select(s => s.Clone())
            .ToList();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return clonedTopoPoints;
    }

    /// <summary>
    /// Points keep the order of the highlighted elements, and within each element the order
    /// returned by GetTopoPoints.
    /// </summary>
    private IList<ITopoPoint> GetTopoPoints()
    {
        var highlighted = _selectionManager.GetHighlightedElements();
        var topoPoints = highlighted
            .SelectMany(s => s.GetTopoPoints())
            .ToList();
        return topoPoints;

    }
    private bool RecalculatePointsWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Recalculate points");
        RecalculatePoints();
        trans.Commit();
        _temporaryPointsStorage.UpdateAll();
        return false;
    }
    /// <summary>
    /// Each highlighted element recalculates its own points, and the next pass goes back to
    /// CheckCurrent.
    /// </summary>
    private void RecalculatePoints()
    {
        foreach (var highlightedElement in _selectionManager.GetHighlightedElements())
            highlightedElement.RecalculatePoints();
        _currentState.PostAction = PostAction.CheckCurrent;
    }
    private bool UnhighlightPreviousSetWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Unhighlight Previous Set");
        UnhighlightPreviousSet();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return false;
    }
    /// <summary>
    /// CheckCurrent leaves PostAction at CheckCurrent, so passes repeat this check until other code
    /// changes PostAction.
    /// </summary>
    private bool CheckCurrentWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Check current selected element");
        CheckCurrent();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    private bool PrehighlightNextSetWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Placed On Top");
        PrehighlightNextSet();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return false;
    }
    private bool StartPickObjectSelectionWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Select Element");
        StartPickObjectSelection();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return false;
    }
    private bool StartPickRectangularSelectionWithTrans()
    {
        using var trans = new Transaction(_doc);
        trans.Start("AddLines: Select Elements");
        StartPickRectangularSelection();
        trans.Commit();

        _temporaryPointsStorage.UpdateAll();
        return false;
    }

    /// <summary>
    /// SelectionMode is Rectangle only while the rectangle pick is running. With the Remove action,
    /// Revit's picked elements are replaced by those the bounding-box intersector finds under the
    /// rectangle points recorded by the hooks. When MainSelectionMode is None, Add is forced. Any
    /// exception, including a cancelled pick, resets the selection mode and returns to
    /// CheckCurrent.
    /// </summary>
    private void StartPickRectangularSelection()
    {
        try
        {
            _currentState.SelectionMode = SelectionMode.Rectangle;
            _logger.Append($"AddLines: Start Pick rectangle selection. Rectangular Cycle {_currentState.PickObjectCycleNumber}");

            IList<Element> elements = _selection.PickElementsByRectangle(_filtersFactory.GetAddLinesSelectionFilter(_uidoc, _viewModelManager.GetAddLinesCadSelectionMode()));

            _logger.Append($"AddLines: Finish Pick rectangle selection. Rectangular Cycle {_currentState.PickObjectCycleNumber}");
            _currentState.SelectionMode = SelectionMode.Reference;

            var highlightAction = _currentState.HighlightAction;
            if (highlightAction.Equals(HighlightAction.Remove))
            {
                var rectPoints = _hooksOrganiser.GetRectanglePoints();
                elements = _boundingBoxIntersector.
                    GetUnderRectangle(_uidoc.ActiveGraphicalView, rectPoints);
            }

            _selectionManager.ProcessHighlightingReferences(elements.Select(s => new Reference(s)).ToList(), _currentState.MainSelectionMode.Equals(MainSelectionMode.None)? HighlightAction.Add : _currentState.HighlightAction);

            _currentState.PostAction = PostAction.CheckCurrent;
        }
        catch (Exception e)
        {
            _logger.Append($"AddLines: Start Pick rectangular selection Exception. Rectangular Cycle {_currentState.PickObjectCycleNumber}");

            _currentState.SelectionMode = SelectionMode.Reference;
            _currentState.PostAction = PostAction.CheckCurrent;
        }
    }
    /// <summary>
    /// A PointOnElement pick is made through the same filter factory as the rectangle pick. The
    /// cycle counter is incremented both before and after the finish log line.
    /// </summary>
    private void StartPickObjectSelection()
    {
        try
        {
            _currentState.SelectionMode = SelectionMode.Element;
            _logger.Append($"Start Pick object selection. Pick object cycle {_currentState.PickObjectCycleNumber}");

            _lastReference = _selection.PickObject(ObjectType.PointOnElement, 
                _filtersFactory.GetAddLinesSelectionFilter(_uidoc, _viewModelManager.GetAddLinesCadSelectionMode()));

            _currentState.PickObjectCycleNumber++;
            _logger.Append($"Finish Pick object selection. Pick object cycle {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;
            _currentState.SelectionMode = SelectionMode.Reference;

            PostAction? postAction = _currentState.PostAction;

            // If the hooks switched PostAction to a rectangle or fence action during the pick, the
            // pick is not processed and PostAction is left as it is, so the next pass runs that
            // action.
            if (postAction.Equals(PostAction.StartRectangleSelection) || postAction.Equals(PostAction.AddToFence) || postAction.Equals(PostAction.RemoveFromFence))
            {
                return;
            }

            var highlightAction = _highlightActionManager.GetHighlightAction();

            _selectionManager.ProcessHighlightingReferences(new List<Reference>() { _lastReference }, _currentState.MainSelectionMode.Equals(MainSelectionMode.None) ? HighlightAction.Add : highlightAction);

            _currentState.PostAction = PostAction.CheckCurrent;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            _logger.Append($"Start Pick object selection. OperationCanceledException. Pick object cycle {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;

            if (!_viewChangeManager.SetPreviousView())
            {
                _mainViewModelManager.CloseView();
            }
        }
        catch (Exception ex)
        {
            _logger.Append($"Start Pick object selection. Exception. Pick object cycle {_currentState.PickObjectCycleNumber}");
            _currentState.PickObjectCycleNumber++;
            _currentState.SelectionMode = SelectionMode.Reference;
            var postAction = IoCContainer.CurrentState.PostAction;

            // Only when the state is still CheckCurrent does the handler switch to None and
            // MainMode Start; None makes the next pass end the loop.
            if(postAction.Equals(PostAction.CheckCurrent))
            {
                IoCContainer.CurrentState.PostAction = PostAction.None;
                IoCContainer.CurrentState.MainMode = MainMode.Start;
            }
        }
    }
    /// <summary>
    /// The next set is prehighlighted from the last picked reference, and the reference is marked
    /// as the same one. The multi-clicker started here is stopped in UnhighlightPreviousSet.
    /// </summary>
    private void PrehighlightNextSet()
    {
        _selectionManager.ProcessPrehighlightNextSet(_uidoc, _lastReference);
        _currentState.IsReferenceSame = true;
        _clickSimulator.StartMultiClicker();
        _currentState.PostAction = PostAction.CheckCurrent;
    }
    /// <summary>
    /// Stores whether the selection manager still finds the last picked reference to be the current
    /// one.
    /// </summary>
    private void CheckCurrent()
    {
        _currentState.PostAction = PostAction.CheckCurrent;
        _currentState.IsReferenceSame = _selectionManager.CheckCurrent(_lastReference);
    }
    /// <summary>
    /// Stops the multi-clicker started by PrehighlightNextSet before the previous set is unchecked.
    /// </summary>
    private void UnhighlightPreviousSet()
    {
        _clickSimulator.StopMultiClicker();
        _selectionManager.UncheckPreviousSet();
        _currentState.PostAction = PostAction.CheckCurrent;
    }
}

/*
 * Runs the topography simplify mode as a loop driven by the post-action value held in the shared
 * current state. Start stores the active document and selection, sets the action to StartFake and
 * shows the interior point count, then dispatches until the action is one the switch does not
 * handle. Each handler sets the next action, so control returns to the idle pick after simplify,
 * undo or redo. When the pick throws and the action is still StartFake, the mode switches to
 * Browser, which ends the loop.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.SimplifyNS;

internal class SimplifyProvider : ISimplifyProvider
{
    private readonly ICurrentState _currentState;
    private readonly IViewModelManager _viewModelManager;
    private readonly ITopoManager _topoManager;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ICreaseManager _creaseManager;
    private readonly IFiltersFactory _filtersFactory;

    private UIApplication _uiApp;
    private Selection _selection;
    private Document _doc;

    public SimplifyProvider(ICurrentState currentState,
        IViewModelManager viewModelManager,
        ITopoManager topoManager,
        IUndoRedoManager undoRedoManager,
        ITopoPointsCollector topoPointsCollector,
        ICreaseManager creaseManager,
        IFiltersFactory filtersFactory)
    {
        _currentState = currentState;
        _viewModelManager = viewModelManager;
        _topoManager = topoManager;
        _undoRedoManager = undoRedoManager;
        _topoPointsCollector = topoPointsCollector;
        _creaseManager = creaseManager;
        _filtersFactory = filtersFactory;
    }
    
    public void Start(UIApplication uiApplication)
    {
        Init(uiApplication);
        // The body is empty because LaunchLoop does all the work; the loop stops only when it
        // returns false.
        while (LaunchLoop())
        {
        }
    }

    private bool LaunchLoop()
    {
        // The action is read again on every pass, so a value changed during the blocking pick
        // decides the next step.
        var postAction = _currentState.PostAction;

        switch (postAction)
        {
            case PostAction.StartFake:
                StartFakePicking();
                return true;
            case PostAction.Redo:
                Redo();
                return true;
            case PostAction.Undo:
                Undo();
                return true;
            case PostAction.Simplify:
                Simplify();
                return true;
            // Browser, or any action not listed above, makes Start return.
            default:
                return false;
        }
    }

    private void Simplify()
    {
        // The percentage comes from the view model, and the count shown is refreshed right after
        // simplifying.
        _topoManager.Simplify(_viewModelManager.SimplifyGetPercentageValue());
        SetInteriorPointsCount();

        using (Transaction tr = new Transaction(_doc))
        {
            tr.Start("ET Simplify");
            
            _creaseManager.UpdatePreviewCreases(); //must be before rebase
            tr.Commit();
            // Rebasing runs after Commit and uses the points read back from the topography
            // element.
            _topoPointsCollector.RebasePoints(_topoManager.GetPointsFromTopoElement());
        }
        // The undo entry is added only after the transaction is committed and the points are
        // rebased.
        _undoRedoManager.AddToUndo();
        _currentState.PostAction = PostAction.StartFake;
    }
    private void SetInteriorPointsCount()
    {
        _viewModelManager.SimplifySetInteriorPointsCount(_topoManager.GetInteriorPointsCount());
    }

    private void Undo()
    {
        // The action is reset first, so the next pass goes back to the idle pick.
        _currentState.PostAction = PostAction.StartFake;
        _undoRedoManager.UndoLast();

        SetInteriorPointsCount();
    }

    private void Redo()
    {   
        _currentState.PostAction = PostAction.StartFake;
        SetInteriorPointsCount();

        _undoRedoManager.RedoLast();
    }

    private void StartFakePicking()
    {
        try
        {
            // The picked result is thrown away; the call only keeps Revit waiting in a selection
            // prompt.
            _selection.PickObject(ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
        }
        catch
        {
            // If another action was set while the prompt was open, it is kept and the loop runs it
            // next.
            if (_currentState.PostAction.Equals(PostAction.StartFake))
            {
                _currentState.MainMode = MainMode.Browser;
                _currentState.PostAction = PostAction.Browser;
            }
        }
    }

    private void Init(UIApplication uiApp)
    {
        _uiApp = uiApp;
        _selection = uiApp.ActiveUIDocument.Selection;
        _doc = uiApp.ActiveUIDocument.Document;

        // This makes the first pass of the loop start with the idle pick.
        _currentState.PostAction = PostAction.StartFake;
        _viewModelManager.SimplifySetInteriorPointsCount(_topoManager.GetInteriorPointsCount());
    }
}

/*
 * Runs an interactive split-line session over a topography surface as a loop driven by the
 * PostAction value held in the current state. Start stores the document and application, sets the
 * shared selection state and sketch plane, and then repeats single steps until one returns false.
 * Each step reads PostAction and dispatches on it. A view change reactivates the sketch plane and
 * asks for a preview. The preview step collects curves inside a rolled-back transaction. The split
 * step inserts those curves as creases and records an undo entry.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.SplitLineNS;

internal class SplitLineSelectionProvider : ISplitLineSelectionProvider
{
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly ITopoManager _topoManager;
    private readonly ICreaseManager _creaseManager;

    private readonly ISplitLinePreviewManager _splitLinePreviewManager;
    private readonly ICurrentState _currentState;
    private readonly IViewNavigator _viewNavigator;
    private readonly ISketchPlaneManager _sketchPlaneManager;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;

    private Document? _doc;
    private UIApplication? _uiApp;
    /// <summary>
    /// Curves from the most recent preview, which InsertSplitLines passes on as creases; null until
    /// a preview has run.
    /// </summary>
    private IList<Curve>? _curvesToInsert;

    public SplitLineSelectionProvider(IUndoRedoManager undoRedoManager,
                                     ITopoManager topoManager,
                                     ICreaseManager creaseManager,
                                     ISplitLinePreviewManager splitLinePreviewManager,
                                     ICurrentState currentState,
                                     IViewNavigator viewNavigator,
                                     ISketchPlaneManager sketchPlaneManager,
                                     ITemporaryPointsStorage temporaryPointsStorage)
    {
        _undoRedoManager = undoRedoManager;
        _topoManager = topoManager;
        _creaseManager = creaseManager;

        _splitLinePreviewManager = splitLinePreviewManager;
        _currentState = currentState;
        _viewNavigator = viewNavigator;
        _sketchPlaneManager = sketchPlaneManager;
        _temporaryPointsStorage = temporaryPointsStorage;
    }

    public void Start(UIApplication uiApp)
    {
        InitIniState(uiApp);
        StartLoop();
    }

    private void StartLoop()
    {
        // The body is empty because StartSingleLoop does all the work; the loop stops on the first
        // false result.
        while (StartSingleLoop())
        {

        }
    }

    private bool StartSingleLoop()
    {
        // ChangeView is handled before the switch. OnChangeView sets PostAction to ViewChanged, so
        // the next step opens a new preview.
        if (IoCContainer.CurrentState.PostAction == PostAction.ChangeView)
        {
            OnChangeView();
            return true;
        }

        // CloseWithoutAction, SaveToJournal, PrintJournal, SelectNewPlane and any value not listed
        // return false, which ends the session.
        var result = IoCContainer.CurrentState.PostAction switch
        {
            PostAction.CloseWithoutAction => false,

            PostAction.UndoCommand => Undo(),
            PostAction.RedoCommand => Redo(),
            PostAction.SplitSpline => InsertSplitLines(),

            PostAction.ViewChanged => StartSplitSplinePreview(),

            PostAction.SaveToJournal => false,
            PostAction.PrintJournal => false,
            PostAction.SelectNewPlane => false,
            _ => false
        };

        return result;
    }

    private void OnChangeView()
    {
        _sketchPlaneManager.Activate(true);

        _currentState.PostAction = PostAction.ViewChanged;

        _temporaryPointsStorage.UpdateAll();
    }

    private bool InsertSplitLines()
    {
        // PostAction is set before the insert, so it takes effect even when the insert fails. The
        // next step then either resumes the saved action or goes back to the preview.
        var postAction = _splitLinePreviewManager.IsInsertWithSavedPostAction
                          ? _splitLinePreviewManager.SavedPostAction
                          : PostAction.ViewChanged;

        _currentState.PostAction = postAction;

        var success = _topoManager.InsertCurvesAsCreases(_curvesToInsert, true);

        // On failure the temporary points are refreshed, but the preview is not updated and no
        // undo entry is added; the loop continues.
        if (!success)
        {
            _temporaryPointsStorage.UpdateAll();
            return true;
        }

        UpdatePreview();

        _undoRedoManager.AddToUndo();

        return true;
    }

    private bool StartSplitSplinePreview()
    {
        // This transaction is rolled back at the end, so model changes made during the preview are
        // discarded and only the curve list remains.
        using var transaction = new Transaction(_doc);
        transaction.Start(Resources.CreaseOperation);

        _splitLinePreviewManager.Start(_uiApp);

        _temporaryPointsStorage.SetTemporaryMode(false);

        // The saved view is restored before the curves are read, then the current view is saved
        // again for the next pass.
        _viewNavigator.Restore();
        _curvesToInsert = _splitLinePreviewManager.GetPreviewCurves();

        _viewNavigator.Save(_uiApp.ActiveUIDocument);
        _temporaryPointsStorage.RemoveTemporaryPoints();
        _temporaryPointsStorage.SetTemporaryMode(true);

        transaction.RollBack();

        return true;
    }

    private void UpdatePreview()
    {
        // This transaction is committed, unlike the preview transaction, so the updated preview
        // creases stay in the model.
        using var transaction = new Transaction(_doc);
        transaction.Start(Resources.CreaseOperationUpdatePreview);
        
        _creaseManager.UpdatePreviewCreases();
        transaction.Commit();
    }
    private bool Undo()
    {
        // MainMode is cleared before the undo. Setting ChangeView afterwards makes the next step
        // reactivate the sketch plane and return to the preview.
        _currentState.MainMode = MainMode.None;

        _undoRedoManager.UndoLast();
        IoCContainer.CurrentState.PostAction = PostAction.ChangeView;
        return true;
    }

    private bool Redo()
    {
        _currentState.MainMode = MainMode.None;
        _undoRedoManager.RedoLast();
        IoCContainer.CurrentState.PostAction = PostAction.ChangeView;
        return true;
    }
    /// <summary>
    /// This must run before the loop, because the transactions use _doc and _uiApp. Setting
    /// PostAction to ViewChanged makes the first step start a preview.
    /// </summary>
    private void InitIniState(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        IoCContainer.CurrentState.EscSender = EscSender.TopoEditor;
        IoCContainer.CurrentState.SelectionMode = SelectionMode.PickPoints;
        IoCContainer.CurrentState.PostAction = PostAction.ViewChanged;
        _uiApp = uiApp;
        _sketchPlaneManager.Init(uiApp);
        _sketchPlaneManager.Activate(true);

        _temporaryPointsStorage.UpdateAll();
    }
}

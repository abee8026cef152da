/*
 * Runs the split-line tool as a loop that dispatches on the current post action until that action
 * is one the loop does not handle. Start records the document and application, activates the
 * sketch plane, refreshes temporary points and sets the first action to preview. Each preview pass
 * runs the preview manager inside a transaction that is rolled back, so only the curves it
 * returned are kept in _curvesToInsert. A later insert action turns those curves into creases,
 * commits an updated crease preview and records an undo step. Undo, redo and view-change actions
 * adjust the shared state and then return to the loop.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SplitLineNS
{
  internal class SplitLineSelectionProvider : ISplitLineSelectionProvider
  {
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly ITopoManager _topoManager;
    private readonly ICreaseManager _creaseManager;
    private readonly ISplitLinePreviewManager _splitLinePreviewManager;
    private readonly ICurrentState _currentState;
    private readonly IViewNavigator _viewNavigator;
    private readonly ISketchPlaneManager _sketchPlaneManager;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS.ITemporaryPointsStorage _temporaryPointsStorage;
    private Document _doc;
    private UIApplication _uiApp;
    /// <summary>
    /// Set by each preview pass and read by InsertSplitLines when it inserts creases.
    /// </summary>
    private IList<Curve> _curvesToInsert;

    public SplitLineSelectionProvider(
      IUndoRedoManager undoRedoManager,
      ITopoManager topoManager,
      ICreaseManager creaseManager,
      ISplitLinePreviewManager splitLinePreviewManager,
      ICurrentState currentState,
      IViewNavigator viewNavigator,
      ISketchPlaneManager sketchPlaneManager,
      UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS.ITemporaryPointsStorage temporaryPointsStorage)
    {
      this._undoRedoManager = undoRedoManager;
      this._topoManager = topoManager;
      this._creaseManager = creaseManager;
      this._splitLinePreviewManager = splitLinePreviewManager;
      this._currentState = currentState;
      this._viewNavigator = viewNavigator;
      this._sketchPlaneManager = sketchPlaneManager;
      this._temporaryPointsStorage = temporaryPointsStorage;
    }

    /// <summary>
    /// InitIniState has to run first, because the loop's handlers use the _doc and _uiApp fields
    /// that it sets.
    /// </summary>
    public void Start(UIApplication uiApp)
    {
      this.InitIniState(uiApp);
      this.StartLoop();
    }

    private void StartLoop()
    {
      // Every handler returns false, so the loop repeats; it stops only when StartSingleLoop meets
      // a post action outside the five it handles.
      do
        ;
      while (!this.StartSingleLoop());
    }

    private bool StartSingleLoop()
    {
      PostAction postAction = IoCContainer.CurrentState.PostAction;
      if (postAction == PostAction.StartSplitLinePreview)
        return this.StartSplitSplinePreview();
      if (postAction == PostAction.Undo)
        return this.Undo();
      if (postAction == PostAction.Redo)
        return this.Redo();
      if (postAction == PostAction.InsertSplitLines)
        return this.InsertSplitLines();
      if (postAction == PostAction.ChangeView)
      {
        this.OnChangeView();
        return false;
      }
      return true;
    }

    /// <summary>
    /// After a view switch, the sketch plane is activated again and temporary points are refreshed
    /// before the next preview pass is queued.
    /// </summary>
    private void OnChangeView()
    {
      this._sketchPlaneManager.Activate(SelectSketchPlaneMode.SketchPlaneBeingActive);
      this._temporaryPointsStorage.UpdateAll();
      this._currentState.PostAction = PostAction.StartSplitLinePreview;
    }

    private bool InsertSplitLines()
    {
      // The next action is either the one the preview manager saved or a return to preview. It is
      // set before the insert, so it also holds when insertion fails.
      PostAction postAction = this._splitLinePreviewManager.IsInsertWithSavedPostAction ? this._splitLinePreviewManager.SavedPostAction : PostAction.StartSplitLinePreview;
      this._currentState.PostAction = postAction;
      // On failure, temporary points are refreshed and neither a preview update nor an undo step
      // is made.
      if (!this._topoManager.InsertCurvesAsCreases(this._curvesToInsert, true))
      {
        this._temporaryPointsStorage.UpdateAll();
        return false;
      }
      // Only a successful insert commits the updated crease preview and then records one undo
      // step.
      this.UpdatePreview();
      this._undoRedoManager.AddToUndo();
      return false;
    }

    private bool StartSplitSplinePreview()
    {
      // Everything drawn inside this transaction is rolled back; only the curves from
      // GetPreviewCurves and the saved view outlive it.
      using (Transaction transaction = new Transaction(this._doc))
      {
        transaction.Start(MiscGeometryUtils.ezn(6899));
        this._temporaryPointsStorage.SetTemporaryMode(true);
        this._splitLinePreviewManager.Start(this._uiApp);
        this._curvesToInsert = this._splitLinePreviewManager.GetPreviewCurves();
        this._viewNavigator.Save(this._uiApp.ActiveUIDocument);
        transaction.RollBack();
        // After the rollback, temporary mode is switched off and temporary points are removed,
        // then the view saved inside the transaction is restored last.
        this._temporaryPointsStorage.SetTemporaryMode(false);
        this._temporaryPointsStorage.RemoveTemporaryPoints();
        this._viewNavigator.Restore();
      }
      return false;
    }

    /// <summary>
    /// Unlike the rolled-back preview pass, this transaction is committed, so the refreshed preview
    /// creases stay in the document.
    /// </summary>
    private void UpdatePreview()
    {
      using (Transaction transaction = new Transaction(this._doc))
      {
        transaction.Start(MiscGeometryUtils.ezn(6859));
        this._creaseManager.UpdatePreviewCreases();
        transaction.Commit();
      }
    }

    /// <summary>
    /// Undo and redo both reset the main mode to Start and set the post action to PickPointStart
    /// before replaying history. StartSingleLoop does not handle PickPointStart, so the loop ends
    /// after either one.
    /// </summary>
    private bool Undo()
    {
      this._currentState.MainMode = MainMode.Start;
      IoCContainer.CurrentState.PostAction = PostAction.PickPointStart;
      this._undoRedoManager.UndoLast();
      return false;
    }

    private bool Redo()
    {
      this._currentState.MainMode = MainMode.Start;
      IoCContainer.CurrentState.PostAction = PostAction.PickPointStart;
      this._undoRedoManager.RedoLast();
      return false;
    }

    private void InitIniState(UIApplication uiApp)
    {
      this._doc = uiApp.ActiveUIDocument.Document;
      IoCContainer.CurrentState.SelectionMode = SelectionMode.SelectEntities;
      IoCContainer.CurrentState.EscSender = EscSender.TempPropertySetter;
      // Seeds the loop so that its first pass opens the preview.
      IoCContainer.CurrentState.PostAction = PostAction.StartSplitLinePreview;
      this._uiApp = uiApp;
      this._sketchPlaneManager.Init(uiApp);
      this._sketchPlaneManager.Activate(SelectSketchPlaneMode.SketchPlaneBeingActive);
      this._temporaryPointsStorage.UpdateAll();
    }
  }
}

/*
 * Runs an interactive Revit loop in which the user picks faces, which become highlighted preview
 * topography points, and those points are inserted into the topography on request. Shared state in
 * IoCContainer.CurrentState drives the loop: each pass reads PostAction and dispatches to face
 * picking, a density or elevation refresh, insertion, undo or redo. The loop stops when the escape
 * sender becomes the main window, when the main window is inactive, or when PostAction has a value
 * with no case here. Start must run first, because it captures the active document used by every
 * transaction. On exit, unless edit-sketch mode is active, leftover preview points may be inserted
 * after a message and all highlighting is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS
{
  internal class FacesAdder : IFacesAdder
  {
    private readonly IFiltersFactory _filtersFactory;
    private readonly IViewModelManager _viewModelManager;
    private readonly ITopoManager _topoManager;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
    private readonly IFacesAdderSelectionProvider _facesAdderSelectionProvider;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly ICreaseManager _creaseManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    /// <summary>
    /// Null until InitIniState runs; every transaction in this class uses _doc.
    /// </summary>
    private UIDocument _uiDoc;
    private Document _doc;

    public FacesAdder(
      IFiltersFactory filtersFactory,
      IViewModelManager viewModelManager,
      ITopoManager topoManager,
      IUndoRedoManager undoRedoManager,
      IFinishWithoutInsertMessage finishWithoutInsertMessage,
      IFacesAdderSelectionProvider facesAdderSelectionProvider,
      IViewChangeManager viewChangeManager,
      IMainViewModelManager mainViewModelManager,
      ICreaseManager creaseManager,
      ITopoPointsCollector topoPointsCollector,
      ICurveDrawerEditSketch curveDrawerEditSketch)
    {
      _filtersFactory = filtersFactory;
      _viewModelManager = viewModelManager;
      _mainViewModelManager = mainViewModelManager;
      _facesAdderSelectionProvider = facesAdderSelectionProvider;
      _viewChangeManager = viewChangeManager;
      _undoRedoManager = undoRedoManager;
      _creaseManager = creaseManager;
      _finishWithoutInsertMessage = finishWithoutInsertMessage;
      _topoPointsCollector = topoPointsCollector;
      _topoManager = topoManager;
      _curveDrawerEditSketch = curveDrawerEditSketch;
    }

    /// <summary>
    /// The result comes from StartSelectionLoop, which always returns (true, true).
    /// </summary>
    public (bool, bool) Start(UIApplication uiApp)
    {
      InitIniState(uiApp);
      return StartSelectionLoop();
    }

    private void InitIniState(UIApplication uiApp)
    {
      _uiDoc = uiApp.ActiveUIDocument;
      _doc = uiApp.ActiveUIDocument.Document;
      // Marks this tool as the owner of Esc so the generic catch in GetReference can tell a cancel
      // made during its own pick prompt.
      IoCContainer.CurrentState.EscSender = EscSender.FacesAdder;
      _viewModelManager.AddFacesSetDensity(5);
      IoCContainer.CurrentState.PostAction = PostAction.Waiting;
    }

    private (bool, bool) StartSelectionLoop()
    {
      // The body is empty on purpose: each StartSingleLoop call performs one step and returns
      // whether to keep looping.
      while (StartSingleLoop())
      {
      }
      // When the curve drawer is in edit-sketch mode, the closing insert prompt and unhighlighting
      // are both skipped.
      if (!IsInToSketchModeFromUndoRedo())
      {
        CheckForInsertPreviewPoints();
        FullUnhighlightElements();
      }
      return (true, true);
    }

    private bool IsInToSketchModeFromUndoRedo()
    {
      return _curveDrawerEditSketch.IsInEditSketchMode();
    }

    private void CheckForInsertPreviewPoints()
    {
      // No message is shown while PostAction is still Insert.
      if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Insert))
      {
        return;
      }
      if (!_facesAdderSelectionProvider.ArePointsAny())
      {
        return;
      }
      // Points are inserted only when ShowMessage returns true.
      if (!_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.Points))
      {
        return;
      }
      // InsertPoints resets PostAction to Waiting, so the exit value is saved here and restored
      // afterwards.
      PostAction recentPostAction = IoCContainer.CurrentState.PostAction;
      InsertPoints();
      IoCContainer.CurrentState.PostAction = recentPostAction;
    }

    private void FullUnhighlightElements()
    {
      // Unhighlighting and the point refresh share one transaction, so they are committed
      // together.
      using var t = new Transaction(_doc);
      t.Start("FullUnhighlightElements");
      _facesAdderSelectionProvider.UnhighlightAll();
      _topoPointsCollector.UpdatePoints();
      t.Commit();
    }

    /// <summary>
    /// Returns true to run another pass and false to end the loop. The escape-sender check comes
    /// before the active-window check.
    /// </summary>
    private bool StartSingleLoop()
    {
      if (IoCContainer.CurrentState.EscSender.Equals(EscSender.MainWindow))
      {
        return false;
      }
      if (!IoCContainer.CurrentState.IsMainWindowActive)
      {
        return false;
      }
      PostAction postAction = IoCContainer.CurrentState.PostAction;
      if (postAction == PostAction.Redo)
      {
        return Redo();
      }
      if (postAction == PostAction.Undo)
      {
        return UndoPoints();
      }
      switch (postAction)
      {
        case PostAction.Waiting: return SelectFace();
        case PostAction.ChangeDensityOrElevation: return ChangeDensityOrElevation();
        case PostAction.Insert: return InsertPoints();
      }
      // Any PostAction not handled above ends the loop.
      return false;
    }

    private bool Redo()
    {
      // PostAction is reset before the redo so that the next pass waits for a pick instead of
      // repeating the redo.
      IoCContainer.CurrentState.PostAction = PostAction.Waiting;
      _undoRedoManager.RedoLast();
      return true;
    }

    private bool UndoPoints()
    {
      IoCContainer.CurrentState.PostAction = PostAction.Waiting;
      _undoRedoManager.UndoLast();
      return true;
    }

    /// <summary>
    /// Always returns true, so inserting never ends the loop. Example: with three highlighted
    /// points of which none passes CanBeAdded, the highlights are still cleared, but nothing is
    /// added and no undo entry is recorded.
    /// </summary>
    private bool InsertPoints()
    {
      IList<ITopoPoint> topoPoints = GetPoints();
      // Reset before the early return, so an empty selection still brings the loop back to face
      // picking.
      IoCContainer.CurrentState.PostAction = PostAction.Waiting;
      if (!topoPoints.Any())
      {
        return true;
      }
      FullUnhighlightElements();
      _viewModelManager.AddFacesSetDensity(5);
      if (!CheckIsPossibleToAddAnyPoint(topoPoints))
      {
        return true;
      }
      _topoManager.AddTopoPointsToTopo(topoPoints);
      UpdatePreviewCreases();
      // An undo step is recorded only after the points have actually been passed to the
      // topography.
      _undoRedoManager.AddToUndo();
      return true;
    }

    private bool CheckIsPossibleToAddAnyPoint(IList<ITopoPoint> topoPoints)
    {
      return topoPoints.Any(x => _topoPointsCollector.CanBeAdded(x));
    }

    private void UpdatePreviewCreases()
    {
      using var t = new Transaction(_doc);
      t.Start(nameof(UpdatePreviewCreases));
      _topoPointsCollector.UpdatePoints();
      _creaseManager.UpdatePreviewCreases();
      t.Commit();
    }

    private IList<ITopoPoint> GetPoints()
    {
      using var tr = new Transaction(_doc);
      tr.Start("GetPointsTransaction");
      // Reading the highlighted points is wrapped in its own transaction.
      IList<ITopoPoint> topoPoints = _facesAdderSelectionProvider.GetHighlightedTopoPoints();
      tr.Commit();
      return topoPoints;
    }

    /// <summary>
    /// A null reference from a cancel or error still returns true. The loop then exits on the next
    /// pass through the state flags that GetReference may have set.
    /// </summary>
    private bool SelectFace()
    {
      bool res = false;
      Reference reference = GetReference();
      if (reference is null)
      {
        return true;
      }
      using var t = new Transaction(_doc);
      t.Start("FaceSelector");
      // The picked face and the point refresh are committed in the same transaction.
      _facesAdderSelectionProvider.Proceed(reference);
      _topoPointsCollector.UpdatePoints();
      t.Commit();
      res = true;
      return res;
    }

    private Reference GetReference()
    {
      string message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.Faces_selection_notification);
      try
      {
        // Set again before every pick, because the catch below compares against this value.
        IoCContainer.CurrentState.EscSender = EscSender.FacesAdder;
        ObjectType reqType = ObjectType.Face;
        ISelectionFilter filter = _filtersFactory.GetAddFacesSelectionFilter(_uiDoc);
        Reference reference = _uiDoc.Selection.PickObject(reqType, filter, message);
        return reference;
      }
      catch (Autodesk.Revit.Exceptions.InvalidOperationException)
      {
        // If PickObject throws InvalidOperationException, the tool tries to return to the previous
        // view. If that fails, the main view is closed.
        if (!_viewChangeManager.SetPreviousView())
        {
          _mainViewModelManager.CloseView();
        }
        return null;
      }
      catch
      {
        // Any other exception, such as the cancel raised when Esc is pressed during PickObject,
        // hands control back to the main window in Point mode. This happens only if this tool owns
        // Esc and nothing is pending, and it makes the next StartSingleLoop return false.
        if (IoCContainer.CurrentState.EscSender.Equals(EscSender.FacesAdder) && IoCContainer.CurrentState.PostAction.Equals(PostAction.Waiting))
        {
          IoCContainer.CurrentState.EscSender = EscSender.MainWindow;
          IoCContainer.CurrentState.MainMode = MainMode.Point;
        }
        return null;
      }
    }

    /// <summary>
    /// Redraws the current selection after a density or elevation change, then returns to Waiting.
    /// Unlike the other paths, UpdatePoints here runs after the commit.
    /// </summary>
    private bool ChangeDensityOrElevation()
    {
      using var t = new Transaction(_doc);
      t.Start("ChangeDensity");
      _facesAdderSelectionProvider.RehighlightSelected();
      t.Commit();
      _topoPointsCollector.UpdatePoints();
      IoCContainer.CurrentState.PostAction = PostAction.Waiting;
      return true;
    }
  }
}

/*
 * Runs an interactive slope-path session on a topography as a state loop driven by the shared
 * IoCContainer.CurrentState.PostAction value. Start first binds the document and resets the state
 * to Start. It then calls MainCreation over and over: each handler does one step and sets the next
 * state, until End, Cancel, CloseUi or an unhandled value stops the loop. Picked end points feed
 * the preview creator, whose midpoints become topo points on Insert. On exit the preview is
 * removed, after an optional prompt to insert points that are still pending, unless the sketch is
 * in edit mode.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace UltimateTopographyEditTool.Entities.SlopePathNS
{
  internal class SlopePathFromPointProvider : ISlopePathFromPointProvider
  {
    private readonly ISlopePathPreviewCreator _previewCreator;
    private readonly IFamilyInserter _familyInserter;
    private readonly IViewModelManager _viewModelManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ITopoManager _topoManager;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly ICreaseManager _creaseManager;

    private readonly ICurveDrawerEditSketch      _curveDrawerEditSketch;
    private readonly ITemporaryPointsStorage     _temporaryPointsStorage;
    private readonly IFiltersFactory             _filtersFactory;
    /// <summary>
    /// These three are set on every Start call, not in the constructor, so the other methods can
    /// only be used after SetVariables has run.
    /// </summary>
    private          Document                    _doc;
    private          UIApplication               _uiapp;
    private          UIDocument                  _uidoc;

    public SlopePathFromPointProvider(
      ISlopePathPreviewCreator        previewCreator,
      IFamilyInserter                 familyInserter,
      IViewModelManager               viewModelManager,
      ITopoPointsCollector            topoPointsCollector,
      ITopoManager                    topoManager,
      IUndoRedoManager                undoRedoManager,
      IFinishWithoutInsertMessage     finishWithoutInsertMessage,
      IViewChangeManager              viewChangeManager,
      IMainViewModelManager           mainViewModelManager,
      ICreaseManager                  creaseManager,
      ICurveDrawerEditSketch          curveDrawerEditSketch,
      ITemporaryPointsStorage         temporaryPointsStorage,
      IFiltersFactory                 filtersFactory)
    {
      _previewCreator       = previewCreator;
      _familyInserter       = familyInserter;
      _viewModelManager     = viewModelManager;
      _topoPointsCollector  = topoPointsCollector;
      _topoManager          = topoManager;
      _undoRedoManager      = undoRedoManager;
      _finishWithoutInsertMessage = finishWithoutInsertMessage;
      _viewChangeManager    = viewChangeManager;
      _mainViewModelManager = mainViewModelManager;
      _creaseManager        = creaseManager;
      _curveDrawerEditSketch= curveDrawerEditSketch;
      _temporaryPointsStorage = temporaryPointsStorage;
      _filtersFactory       = filtersFactory;
    }

    public void Start( 
      UIApplication          uiapp )
    {
      SetVariables( uiapp );
      StartMainLoop();
      // When edit-sketch mode is active, the method returns before the pending-point prompt and
      // before DeletePreview, so the preview is left in place.
      if ( IsInToSketchModeFromUndoRedo() )
      {
        return;
      }

      CheckForInsertPreviewPoints();
      DeletePreview();
    }

    private bool IsInToSketchModeFromUndoRedo()
    {
      return _curveDrawerEditSketch.IsInEditSketchMode();
    }

    private void CheckForInsertPreviewPoints()
    {
      // After an undo the remaining midpoints are not offered for insertion, so the prompt is
      // skipped.
      PostAction postAction = IoCContainer.CurrentState.PostAction;
      if ( postAction.Equals( PostAction.Undo ) )
      {
        return;
      }

      if ( !_previewCreator.GetMidPoints().Any() )
      {
        return;
      }

      if ( !_finishWithoutInsertMessage.ShowMessage( TopoHighlightedElementType.Points ) )
      {
        return;
      }
      
      // InsertPoints always sets the state back to Start. Saving and restoring it keeps the ending
      // state (for example Cancel) that the caller and any later reader rely on.
      postAction = IoCContainer.CurrentState.PostAction;
      InsertPoints();
      IoCContainer.CurrentState.PostAction = postAction;
    }

    private void DeletePreview()
    {
      // The preview geometry is changed inside a committed transaction. The temporary point
      // storage is refreshed only after the commit, so it reads the final model state.
      using var transaction = new Transaction( _doc );
      transaction.Start( "PA_DeletePreview" );
      _previewCreator.ResetMainCurve();
      _previewCreator.DeleteTopoPoints();
      _previewCreator.ResetTopoPoints();
      transaction.Commit();
      _temporaryPointsStorage.UpdateAll();
    }

    /// <summary>
    /// Each pass runs one handler. Handlers that return true have already written the next
    /// PostAction, so the loop keeps going until a terminating state is read.
    /// </summary>
    private void StartMainLoop()
    {
      while ( MainCreation() ) ;
    }

    private void SetVariables(
      UIApplication       uiapp )
    {
      _doc    = uiapp.ActiveUIDocument.Document;
      _uidoc  = uiapp.ActiveUIDocument;
      _uiapp  = uiapp;

      // Resetting to Start here makes every session begin with point picking, whatever state the
      // previous session left behind.
      IoCContainer.CurrentState.PostAction = PostAction.Start;
      
      _previewCreator.Init( _doc );
    }

    private bool MainCreation()
    {
      PostAction postAction = IoCContainer.CurrentState.PostAction;
      switch ( postAction )
      {
        case PostAction.Start:
          StartSlopePathCreation();
          return true;
        case PostAction.SelectFirstPoint:
        case PostAction.StartInsertPoint:
          StartFakePicking();
          return true;
        case PostAction.ChangePreview:
          ChangePreview();
          return true;
        case PostAction.Insert:
          InsertPoints();
          return true;
        case PostAction.Undo:
          UndoPoints();
          return true;
        
        // использование недопустимо, управляем только из инструмента
        case PostAction.End:
        case PostAction.Cancel:
        case PostAction.CloseUi:
          return false;
        
        case PostAction.Redo:
          Redo();
          return true;
      }

      // Any state without a case ends the loop just like End or Cancel.
      return false;
    }

    private void Redo()
    {
      // The state is put back to Start before the redo, so the next pass of the loop begins a new
      // slope path.
      IoCContainer.CurrentState.PostAction = PostAction.Start;
      _undoRedoManager.RedoLast();
    }

    private void UndoPoints()
    {
      IoCContainer.CurrentState.PostAction = PostAction.Start;
      _undoRedoManager.UndoLast();
    }

    private void InsertPoints()
    {
      // The midpoints are read before ResetTopoPoints runs, so this list still holds them for the
      // add step below.
      IList<ITopoPoint> topoPoints = _previewCreator.GetMidPoints();
      UnhighlightPoints( topoPoints );
      _previewCreator.ResetTopoPoints();
      DeleteMainCurve();
      
      // The add, the crease rebase and the undo snapshot happen together and only when at least
      // one point passes CanBeAdded. If none pass, the preview is still cleared and nothing is
      // recorded for undo.
      if ( CheckIsAnyPointCanBeAdded( topoPoints ) )
      {
        _topoManager.AddTopoPointsToTopo( topoPoints );
        RebasePreviewCreases();
        _undoRedoManager.AddToUndo();
      }

      IoCContainer.CurrentState.PostAction = PostAction.Start;
    }

    private void RebasePreviewCreases()
    {
      using var transaction = new Transaction( _doc );
      transaction.Start( "PA_RebasePreviewCreases" );
      _creaseManager.UpdatePreviewCreases();
      transaction.Commit();
      _temporaryPointsStorage.UpdateAll();
    }

    private bool CheckIsAnyPointCanBeAdded(
      IList<ITopoPoint>          topoPoints )
    {
      // Any stops at the first addable point. For example, with three midpoints where only the
      // second passes CanBeAdded, the result is true after two checks.
      return topoPoints.Any( x => _topoPointsCollector.CanBeAdded( x ) );
    }

    private void UnhighlightPoints(
      IList<ITopoPoint>     topoPoints )
    {
      using var transaction = new Transaction( _doc );
      transaction.Start( "PA_UnhighlightPoints" );
      foreach ( ITopoPoint topoPoint in topoPoints )
      {
        topoPoint.Unhighlight();
      }

      transaction.Commit();
      _temporaryPointsStorage.UpdateAll();
    }

    private void DeleteMainCurve()
    {
      using var transaction = new Transaction( _doc );
      transaction.Start( "PA_DeleteMainCurve" );
      _previewCreator.ResetMainCurve();
      transaction.Commit();
      _temporaryPointsStorage.UpdateAll();
    }

    private void ChangePreview()
    {
      _previewCreator.CreateLinePreview();
      // Moving to StartInsertPoint sends the next pass into StartFakePicking, which waits while
      // the new preview is shown.
      IoCContainer.CurrentState.PostAction = PostAction.StartInsertPoint;
    }

    /// <summary>
    /// Blocks in a pick that can never succeed: the empty filter accepts no element. This holds
    /// Revit in a modal wait until an exception ends the pick. Unless PostAction changed meanwhile,
    /// the loop calls this again.
    /// </summary>
    private void StartFakePicking()
    {
      try
      {
        IoCContainer.CurrentState.SelectionMode = SelectionMode.Empty;
        _uidoc.Selection.PickObject( Autodesk.Revit.UI.Selection.ObjectType.Element, _filtersFactory.GetEmptySelectionFilter() );
      }
      catch ( InvalidOperationException )
      {
        if ( !_viewChangeManager.SetPreviousView() )
        {
          _mainViewModelManager.CloseView();
        }
      }
      catch
      {
        // Any other exception ends the wait. If a preview was showing, it is discarded and the
        // fields are cleared, and the session starts over at Start. In SelectFirstPoint the
        // current state is kept as it is.
        if ( IoCContainer.CurrentState.PostAction.Equals( PostAction.StartInsertPoint ) )
        {
          IoCContainer.CurrentState.PostAction = PostAction.Start;
          DeletePreview();
          ResetSlopeAndElevations();
        }

        IoCContainer.CurrentState.SelectionMode = SelectionMode.Default;
      }
    }

    private void ResetSlopeAndElevations()
    {
      _viewModelManager.SlopePathResetFields();
    }

    private void StartSlopePathCreation()
    {
      ResetSlopeAndElevations();
      IList<XYZ> endPoints = GetPoints();
      // With no points the state is left as GetPoints set it: Start makes the loop pick again, and
      // Cancel ends it.
      if ( !endPoints.Any() )
      {
        return;
      }

      IoCContainer.CurrentState.PostAction = PostAction.SelectFirstPoint;
      _viewModelManager.SlopePathSetFields( endPoints );
      _previewCreator.SetIniPoints( endPoints );
    }

    private IList<XYZ> GetPoints()
    {
      IList<XYZ> endPoints = GetEndPoints();
      if ( !endPoints.Any() )
      {
        // If the state changed while the points were being picked, an empty result is returned
        // without cancelling, so the loop follows the new state.
        if ( !IoCContainer.CurrentState.PostAction.Equals( PostAction.Start ) )
        {
          return new List<XYZ>();
        }

        // An empty pick while still in Start counts as the user leaving the tool. Cancel ends the
        // loop, and MainMode is cleared.
        IoCContainer.CurrentState.PostAction = PostAction.Cancel;
        IoCContainer.CurrentState.MainMode   = MainMode.None;
        return new List<XYZ>();
      }

      // A failed check returns an empty list but keeps the Start state, so the user is asked for
      // the points again.
      if ( !CheckPoints( endPoints ) )
      {
        return new List<XYZ>();
      }

      return SubstituteFirstPointToTopoPoint( endPoints );
    }

    private IList<XYZ> SubstituteFirstPointToTopoPoint( 
      IList<XYZ>      endPoints )
    {
      // Looks up an existing topo point from the first picked position and uses its XYZ, so the
      // path starts on a point the surface already has. The second point is kept exactly as
      // picked. Callers must supply at least two points.
      ITopoPoint topoPoint = _topoPointsCollector.GetTopoPointByPointFlat( endPoints.First() );
      
      XYZ? firstPoint = topoPoint?.XYZPoint;
      if ( firstPoint == null )
      {
        // When no topo point matches, the result is empty and StartSlopePathCreation stops this
        // attempt.
        return new List<XYZ>();
      }

      return new List<XYZ>{ firstPoint, endPoints[ 1 ] };
    }

    private bool CheckPoints( 
      IList<XYZ>        endPoints )
    {
      XYZ start = endPoints.First();
      if ( !_topoPointsCollector.CanBeAdded( start ) )
      {
        return false;
      }


      XYZ end = endPoints[ 1 ];
      if ( !_topoPointsCollector.CanBeAdded( end ) )
      {
        return false;
      }

      // The distance is measured in 3D, and the limit is strict. For example, (0,0,0) to (3,4,0)
      // gives 5, which passes only if MinSlopePathLen is below 5.
      return start.DistanceTo( end ) > Constants.Thresdholds.MinSlopePathLen;
    }

    private IList<XYZ> GetEndPoints()
    {
      // The family inserter's pick result is returned as is. Callers treat an empty list as no
      // selection and read indices 0 and 1 when it is not empty.
      return _familyInserter.InsertPoints( _uiapp );
    }
  }
}

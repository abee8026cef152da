/*
 * Runs an interactive Revit session in which the user picks two existing topography points,
 * previews mid points between them and inserts them into the topography. Start sets up the state
 * and then loops: MainCreation dispatches on the shared IoCContainer.CurrentState.PostAction, and
 * each handler sets the next PostAction and returns true to keep the loop going. The preview
 * creator holds the initial points, the preview curve and the preview topo points across passes.
 * DeletePreview or InsertPoints clears them when the session leaves the preview. Model changes for
 * the preview are wrapped in their own transactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS;

internal class InsertMidPointsSelectionProvider
    : IInsertMidPointsSelectionProvider
{
    readonly IInsertMidPointsPreviewCreator _previewCreator;
    readonly ITopoManager _topoManager;
    readonly IFamilyInserter _familyInserter;
    readonly ITopoPointsCollector  _topoPointsCollector;
    readonly IViewModelManager _viewModelManager;
    readonly IUndoRedoManager _undoRedoManager;
    readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;
    readonly IViewChangeManager _viewChangeManager;
    readonly IMainViewModelManager _mainViewModelManager;
    readonly ICreaseManager _creaseManager;
    readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    readonly IFiltersFactory _filtersFactory;
    
    /// <summary>
    /// These are set by SetVariables at the start of every Start call, and every other method
    /// relies on them.
    /// </summary>
    Document _doc;
    UIDocument _uidoc;
    UIApplication _uiapp;

    public InsertMidPointsSelectionProvider(
        IInsertMidPointsPreviewCreator previewCreator,
        ITopoManager topoManager,
        IFamilyInserter familyInserter,
        ITopoPointsCollector  topoPointsCollector,
        IViewModelManager viewModelManager, 
        IUndoRedoManager undoRedoManager,
        IFinishWithoutInsertMessage finishWithoutInsertMessage,
        IViewChangeManager viewChangeManager,
        IMainViewModelManager mainViewModelManager,
        ICreaseManager creaseManager,
        ICurveDrawerEditSketch curveDrawerEditSketch,
        IFiltersFactory filtersFactory)
    {
        _previewCreator = previewCreator;
        _topoManager = topoManager;
        _familyInserter = familyInserter;
        _topoPointsCollector = topoPointsCollector;
        _viewModelManager = viewModelManager;
        _undoRedoManager = undoRedoManager;
        _finishWithoutInsertMessage = finishWithoutInsertMessage;
        _viewChangeManager = viewChangeManager;
        _mainViewModelManager = mainViewModelManager;
        _creaseManager = creaseManager;
        _curveDrawerEditSketch = curveDrawerEditSketch;
        _filtersFactory = filtersFactory;
    }

    /// <summary>
    /// Runs the loop until a terminating PostAction comes up. Unless edit sketch mode is now
    /// active, it then offers to insert any remaining preview points and removes the preview.
    /// </summary>
    public void Start(UIApplication uiapp)
    {
        SetVariables(uiapp);
        StartMainLoop();
        // When edit sketch mode is active, Start returns here, and both the insert prompt and
        // DeletePreview are skipped.
        if (IsInToSketchModeFromUndoRedo()) return;
        CheckForInsertPreviewPoints();
        DeletePreview();
    }

    bool IsInToSketchModeFromUndoRedo()
    {
        return _curveDrawerEditSketch.IsInEditSketchMode();
    }

    void CheckForInsertPreviewPoints()
    {
        // When the view is being closed, no prompt is shown and pending preview points are not
        // inserted.
        if (IoCContainer.CurrentState.PostAction.Equals(PostAction.CloseView)) return;
        
        if (_previewCreator.GetPoints().Any() == false) return;
        // Points are inserted only when ShowMessage returns true.
        if (_finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.InsertLine) == false) return;
        
        // InsertPoints overwrites PostAction with AddPoints, so the value that ended the loop is
        // saved and restored afterwards.
        var currentPostAction = IoCContainer.CurrentState.PostAction;
        InsertPoints();
        IoCContainer.CurrentState.PostAction = currentPostAction;
    }

    void SetVariables(UIApplication uiapp)
    {
        _uiapp = uiapp;
        // Starting in AddPoints makes the first loop pass ask for a pair of end points.
        IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
        _uidoc = uiapp.ActiveUIDocument;
        _doc =  uiapp.ActiveUIDocument.Document;
        // Init receives the document before any other preview creator call in this session.
        _previewCreator.Init(_doc);
    }

    void DeletePreview()
    {
        // Resetting the main curve changes the model, so it runs inside a transaction; deleting
        // and resetting the preview points run after the commit.
        using var t = new Transaction(_doc);
        t.Start($"{nameof(DeletePreview)}");
        _previewCreator.ResetMainCurve();
        t.Commit();
        
        _previewCreator.DeleteTopoPoints();
        _previewCreator.ResetIniPoints();

        // The collector is refreshed after the preview points are deleted, so later CanBeAdded and
        // GetTopoPointByPointFlat calls work on the current points.
        _topoPointsCollector.UpdatePoints();
        _previewCreator.ResetTopoPoints();
    }

    void StartMainLoop()
    {
        // The body is empty because all the work happens in MainCreation; the loop repeats while
        // it returns true.
        do
        {
            
        } while (MainCreation());
    }

    bool MainCreation()
    {
        // Every handler returns true, so the loop ends only on the terminating values listed below
        // or on an unlisted value.
        return IoCContainer.CurrentState.PostAction switch
        {
            PostAction.AddPoints
                => StartInsertMidPointsPathCreation(),
            PostAction.Pick 
                => StartFakePicking(),
            PostAction.ChangePreview
                => ChangePreview(),
            PostAction.AddPointsAndReturnToSketch
                => InsertPoints(),
            PostAction.Undo
                => UndoPoints(),
            PostAction.Redo
                => Redo(),
            PostAction.CloseView 
                or PostAction.Escape 
                or PostAction.Return
                or PostAction.Create 
                or PostAction.FakeFinish => false,
            _ => false
        };
    }

    bool Redo()
    {
        // Resetting to AddPoints makes the pass after the redo start a new pick.
        IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
        _undoRedoManager.RedoLast();
        return true;
    }

    bool StartInsertMidPointsPathCreation()
    {
        // The arc curve and density settings are reset to 1 for every new pair of points.
        _viewModelManager.SetInsertMidPointsArcCurve(1);
        IList<XYZ> points = default;
        _viewModelManager.SetInsertMidPointsDensity(1);
        points = GetPoints();

        // With no valid pair, PostAction stays as it is: AddPoints repeats the pick, and Return
        // (set in GetPoints) ends the loop.
        if (points.Any() == false) return true;
        
        // A valid pair moves the session to ChangePreview, which builds the preview from these
        // initial points.
        IoCContainer.CurrentState.PostAction = PostAction.ChangePreview;
        _previewCreator.SetIniPoints(points);
        return true;
    }

    IList<XYZ> GetPoints()
    {
        var endPoints = GetEndPoints();
        // When no end points come back and PostAction is still AddPoints, the session switches to
        // Return and MainMode.Start, which ends the loop. If another action changed PostAction
        // during the pick, it is left for MainCreation to dispatch.
        if (endPoints.Any() == false)
        {
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.AddPoints) == false)
                return new List<XYZ>();

            IoCContainer.CurrentState.PostAction = PostAction.Return;
            IoCContainer.CurrentState.MainMode = MainMode.Start;
            return new List<XYZ>();
        }

        // CheckPoints reads the first two entries of the list.
        if (CheckPoints(endPoints) == false) return new List<XYZ>();
        
        IList<XYZ> alreadyInsertedPoints = SubstitutePointsToTopoPoint(endPoints);
        
        // End points without a matching topo point are dropped, so exactly two matches are
        // required. For example, if one of two picks has no match, the count is 1 and the pick is
        // rejected.
        if (alreadyInsertedPoints.Count != 2) return new List<XYZ>();
        
        return alreadyInsertedPoints;
    }

    IList<XYZ> SubstitutePointsToTopoPoint(IList<XYZ> endPoints)
    {
        return endPoints
            .Select(s =>
            {
                // The matched topo point's own XYZPoint replaces the picked location.
                var p = _topoPointsCollector.GetTopoPointByPointFlat(s);
                if (p == null) return null;

                return p.XYZPoint;
            })
            .Where(x => x != null)
            .ToList();
    }

    bool CheckPoints(IList<XYZ> endPoints)
    {
        var firstPoint = endPoints.First();
        // Both end points must pass CanBeAdded, checked in order.
        if (_topoPointsCollector.CanBeAdded(firstPoint) == false) return false;
        
        var secondPoint = endPoints[1];
        if (_topoPointsCollector.CanBeAdded(secondPoint) == false) return false;
        
        // The comparison is strict, so two points exactly 0.00001 apart count as the same point
        // and are rejected.
        return firstPoint.DistanceTo(secondPoint) > System.Math.Pow(10, -5);
    }

    IList<XYZ> GetEndPoints()
    {
        return _familyInserter
            .InsertPoints(_uiapp);
    }

    bool ChangePreview()
    {
        // Both properties come from the view model, so a settings change followed by ChangePreview
        // rebuilds the preview with the new values.
        var (totalPointsCount, offsetForPassLikeCountSpace) = _viewModelManager.GetInsertMidPointsProperties();
        // When the preview succeeds, the session waits in Pick. When it fails, the session goes
        // back to picking a new pair and the preview is discarded.
        if (_previewCreator.Create(totalPointsCount, offsetForPassLikeCountSpace))
        {
            IoCContainer.CurrentState.PostAction = PostAction.Pick;
        }
        else
        {
            IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
            DeletePreview();
        }
        return true;
    }

    bool UndoPoints()
    {
        IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
        _undoRedoManager.UndoLast();
        return true;
    }
    
    bool StartFakePicking()
    {
        try
        {
            // SelectionMode.Fake marks this pick as a wait while the preview is shown; how it ends
            // is handled in the catch blocks.
            IoCContainer.CurrentState.SelectionMode = SelectionMode.Fake;
            _uidoc.Selection.PickObject(ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException) //close
        {
            // The previous view is restored when possible, and the main view is closed only when
            // that fails.
            if (_viewChangeManager.SetPreviousView() == false)
                _mainViewModelManager.CloseView();
        }
        catch
        {
            // If PostAction is still Pick, the pick was cancelled, so the preview is discarded and
            // picking starts again. Otherwise another action has set PostAction; only the
            // selection mode is restored, and the loop dispatches that action.
            if (IoCContainer.CurrentState.PostAction.Equals(PostAction.Pick))
            {
                IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
                DeletePreview();
            }
            else
            {
                IoCContainer.CurrentState.SelectionMode = SelectionMode.Normal;
            }
        }
        return true;
    }

    bool InsertPoints()
    {
        // The points are read before the resets below clear the preview creator's state.
        var topoPoints = _previewCreator.GetPoints();
        _previewCreator.ResetTopoPoints();
        _previewCreator.ResetIniPoints();
        DeleteMainCurve();
        // Points are unhighlighted before they are added, so they do not go into the topography
        // highlighted.
        UnhighlightPoints(topoPoints);

        // If no point can be added, nothing is inserted and no undo step is recorded.
        if (IsPossibleToAddAnyPoint(topoPoints))
        {
            _topoManager.AddTopoPointsToTopo(topoPoints);
            UpdatePreviewCreases();
            _undoRedoManager.AddToUndo();
        }
        
        // This also runs for AddPointsAndReturnToSketch and for the end-of-session insert, where
        // Start restores the earlier value afterwards.
        IoCContainer.CurrentState.PostAction = PostAction.AddPoints;
        return true;
    }

    void UpdatePreviewCreases()
    {
        using var t = new Transaction(_doc);
        t.Start($"{nameof(UpdatePreviewCreases)}");
        // The collector is refreshed inside the same transaction, before the creases are updated.
        _topoPointsCollector.UpdatePoints();
        _creaseManager.UpdatePreviewCreases();
        t.Commit();
    }

    bool IsPossibleToAddAnyPoint(IList<ITopoPoint> topoPoints)
    {
        // The result is true when at least one point passes, and false for an empty list.
        return topoPoints.Any(x => _topoPointsCollector.CanBeAdded(x));
    }

    void UnhighlightPoints(IList<ITopoPoint> topoPoints)
    {
        using var t = new Transaction(_doc);
        t.Start($"{nameof(UnhighlightPoints)}");
        foreach (var p in topoPoints)
        {
            p.Unhighlight();
        }
        t.Commit();
        // The collector is refreshed after the commit, so it sees the unhighlighted state.
        _topoPointsCollector.UpdatePoints();
    }

    void DeleteMainCurve()
    {
        using var t = new Transaction(_doc);
        t.Start($"{nameof(DeleteMainCurve)}");
        // Inside this transaction the curve is reset before the collector refreshes.
        _previewCreator.ResetMainCurve();
        _topoPointsCollector.UpdatePoints();
        t.Commit();
    }
}

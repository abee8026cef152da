/*
 * Drives an interactive Revit point-insertion session as a state machine whose state lives in the
 * shared active-document object from ServiceContainer. Initialize binds the edit session, then
 * loops while handlers pick points, apply a shape, pick an element, insert or undo, and each
 * handler moves the state on. The loop stops on Success, Stop, Waiting or any state it does not
 * handle. Unless the host reports cancellation, pending profile points are inserted and the whole
 * session is committed. Each document change runs in its own Revit transaction, and
 * segmentManager.Commit follows only after that transaction commits.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointInsertionController : IAppInitializer
{
    private readonly IEditSession2 editSession;
    private readonly IProfileEditor profileEditor;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS.IFamilyInserter familyInserter;
    private readonly ISegmentManager segmentManager;
    private readonly ISettingsStore settingsStore;
    private readonly IViewController viewController;
    private readonly IEditFilter editFilter;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;
    private readonly IToolViewController toolViewController;
    private readonly ICurveIndex curveIndex;
    private readonly IAppHost appHost;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    /// <summary>
    /// Set by Setup from the application's active UI document; every transaction and pick below
    /// relies on Setup having run first.
    /// </summary>
    private Document document;
    private Autodesk.Revit.UI.UIDocument uiDocument;
    private Autodesk.Revit.UI.UIApplication uiApplication;

    public PointInsertionController(
        IEditSession2 editSession,
        IProfileEditor profileEditor,
        UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS.IFamilyInserter familyInserter,
        ISegmentManager segmentManager,
        ISettingsStore settingsStore,
        IViewController viewController,
        IEditFilter editFilter,
        UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager,
        IToolViewController toolViewController,
        ICurveIndex curveIndex,
        IAppHost appHost,
        ISelectionFilterFactory selectionFilterFactory)
    {
        this.editSession = editSession;
        this.profileEditor = profileEditor;
        this.familyInserter = familyInserter;
        this.segmentManager = segmentManager;
        this.settingsStore = settingsStore;
        this.viewController = viewController;
        this.editFilter = editFilter;
        this.viewChangeManager = viewChangeManager;
        this.toolViewController = toolViewController;
        this.curveIndex = curveIndex;
        this.appHost = appHost;
        this.selectionFilterFactory = selectionFilterFactory;
    }

    /// <summary>
    /// Order matters: Setup must come before the loop, because the handlers use the bound document
    /// and start in the Selection state. A cancelled host returns before anything is inserted or
    /// committed.
    /// </summary>
    public void Initialize(Autodesk.Revit.UI.UIApplication application)
    {
        Setup(application);
        RunStateLoop();
        if (IsCancelled())
        {
            return;
        }
        ApplyPendingPoints();
        CommitEdit();
    }

    private bool IsCancelled()
    {
        return appHost.IsCancelled();
    }

    /// <summary>
    /// Inserts the profile points left when the loop ends, but only if the loop did not end in
    /// Stop, the session holds points and point editing is enabled in the filter.
    /// </summary>
    private void ApplyPendingPoints()
    {
        if (ServiceContainer.GetActiveUIDocument().GetState().Equals(CommandId.Stop)) return;
        if (!editSession.GetProfilePoints().Any()) return;
        if (!editFilter.IsEnabled(global::Controls.SelectedElementKind.Point)) return;
        // ApplyInsertion always leaves the state at Selection, so the state seen here is saved and
        // put back to keep the loop's final state.
        CommandId previousState = ServiceContainer.GetActiveUIDocument().GetState();
        ApplyInsertion();
        ServiceContainer.GetActiveUIDocument().SetState(previousState);
    }

    private void Setup(Autodesk.Revit.UI.UIApplication application)
    {
        uiApplication = application;
        document = application.ActiveUIDocument.Document;
        uiDocument = application.ActiveUIDocument;
        // Starting in Selection makes the first pass of the loop run SelectPoints.
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
        editSession.Bind(document);
    }

    /// <summary>
    /// Wraps Begin, Apply, ResetPoints and End in one transaction. If any of them throws, the
    /// uncommitted transaction is rolled back when it is disposed in the finally block.
    /// </summary>
    private void CommitEdit()
    {
        Transaction transaction = new Transaction(document);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193610369));
            editSession.Begin();
            editSession.Apply();
            editSession.ResetPoints();
            editSession.End();
            transaction.Commit();
            // Runs only after Revit has accepted the commit; if Commit throws, the segment manager
            // is left uncommitted.
            segmentManager.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// A handler that leaves the state unchanged is simply run again, which is how a rejected pick
    /// in Selection gets retried.
    /// </summary>
    private void RunStateLoop()
    {
        while (!ProcessState())
        {
        }
    }

    /// <summary>
    /// Returns true only to stop the loop. The usual flow is Selection, then SelectFace, then
    /// FilptDirection, while Insertion, InsertionPick and Undo each lead back to Selection.
    /// </summary>
    private bool ProcessState()
    {
        switch (ServiceContainer.GetActiveUIDocument().GetState())
        {
            case CommandId.Selection:
                {
                    SelectPoints();
                    return false;
                }
            case CommandId.FilptDirection:
                {
                    PickElement();
                    return false;
                }
            case CommandId.SelectFace:
                {
                    ApplyShape();
                    return false;
                }
            case CommandId.Insertion:
                {
                    ApplyInsertion();
                    return false;
                }
            case CommandId.InsertionPick:
                {
                    ResetInsertionPick();
                    return false;
                }
            case CommandId.Success:
                return true;
            case CommandId.Stop:
                return true;
            case CommandId.Waiting:
                return true;
            case CommandId.Undo:
                {
                    UndoStep();
                    return false;
                }
        }
        return true;
    }

    /// <summary>
    /// Undo only returns to point picking and the view; the session's points are left untouched.
    /// </summary>
    private void UndoStep()
    {
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
        viewController.RestoreView();
    }

    /// <summary>
    /// Sets the double and int settings to 0 and 1 before each pick. Only a pair that passed every
    /// check in PickPoints moves the state to SelectFace and becomes the session's input points. An
    /// empty result keeps the state, so the loop retries in Selection or stops in Waiting.
    /// </summary>
    private void SelectPoints()
    {
        settingsStore.SetDoubleValue(0d);
        settingsStore.SetIntSetting(1);
        IList<Autodesk.Revit.DB.XYZ> points = PickPoints();
        if (!points.Any())
        {
            return;
        }
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.SelectFace);
        editSession.SetInputPoints(points);
    }

    /// <summary>
    /// Returns exactly two projected points, or an empty list.
    /// </summary>
    private IList<Autodesk.Revit.DB.XYZ> PickPoints()
    {
        IList<Autodesk.Revit.DB.XYZ> points = GetInsertedPoints();
        if (!points.Any())
        {
            // With no points and the state still Selection, Waiting ends the loop and the main
            // mode goes back to Start.
            if (!ServiceContainer.GetActiveUIDocument().GetState().Equals(CommandId.Selection)) return new List<Autodesk.Revit.DB.XYZ>();
            ServiceContainer.GetActiveUIDocument().SetState(CommandId.Waiting);
            ServiceContainer.GetActiveUIDocument().MainMode = UltimateTopographyEditTool.Common.EnumsNS.MainMode.Start;
            return new List<Autodesk.Revit.DB.XYZ>();
        }
        // Rejects the pair when either point lies on an existing segment or the two are too close
        // together.
        if (!AreValidEndpoints(points)) return new List<Autodesk.Revit.DB.XYZ>();
        IList<Autodesk.Revit.DB.XYZ> projected = ProjectPoints(points);
        // Null projections are dropped. A pair with one failed projection, or three points that
        // all project, gives a count other than two and is rejected.
        if (projected.Count != 2) return new List<Autodesk.Revit.DB.XYZ>();
        return projected;
    }

    private IList<Autodesk.Revit.DB.XYZ> ProjectPoints(IList<Autodesk.Revit.DB.XYZ> points)
    {
        return points.Select(ProjectPoint).Where(point => point != null).ToList();
    }

    /// <summary>
    /// Reads only the first two points.
    /// </summary>
    private bool AreValidEndpoints(IList<Autodesk.Revit.DB.XYZ> points)
    {
        var first = points.First();
        if (segmentManager.IsOnSegment(first)) return false;
        var second = points[1];
        if (segmentManager.IsOnSegment(second)) return false;
        // The comparison is strict: points exactly 0.0032808398950131233 apart are rejected, as
        // are coincident ones.
        return first.DistanceTo(second) > 0.0032808398950131233;
    }

    private IList<Autodesk.Revit.DB.XYZ> GetInsertedPoints()
    {
        return familyInserter.InsertPoints(uiApplication);
    }

    /// <summary>
    /// Uses the stored shape index and offset. On success the next pass runs PickElement; on
    /// failure the state returns to Selection and the session is committed as it stands.
    /// </summary>
    private void ApplyShape()
    {
        var (shapeIndex, offset) = settingsStore.GetShapeSettings();
        if (editSession.TryApplyShape(shapeIndex, offset))
        {
            ServiceContainer.GetActiveUIDocument().SetState(CommandId.FilptDirection);
        }
        else
        {
            ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
            CommitEdit();
        }
    }

    private void ResetInsertionPick()
    {
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
        viewController.RefreshView();
    }

    /// <summary>
    /// Prompts for one element through a multicategory filter and marks the state as picking during
    /// the prompt.
    /// </summary>
    private void PickElement()
    {
        try
        {
            ServiceContainer.GetActiveUIDocument().SetState(PickState.Picking);
            uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, selectionFilterFactory.CreateMulticategoryPickFilter());
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            // Goes back to the previous view, or shows the tool view when no previous view can be
            // set.
            if (!viewChangeManager.SetPreviousView()) toolViewController.ShowView();
        }
        catch
        {
            // Any other exception, such as the user cancelling the pick, returns to Selection and
            // commits the session if the state is still FilptDirection; otherwise it clears the
            // pick state.
            if (ServiceContainer.GetActiveUIDocument().GetState().Equals(CommandId.FilptDirection))
            {
                ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
                CommitEdit();
                return;
            }
            ServiceContainer.GetActiveUIDocument().SetState(PickState.None);
        }
    }

    /// <summary>
    /// Runs Execute on every profile point in one transaction, clears the session's points, begins
    /// the session in a second transaction and ends it outside any transaction. Only when at least
    /// one point is a valid segment does the profile editor handle the points, the curve index get
    /// cleared and the view get shown.
    /// </summary>
    private void ApplyInsertion()
    {
        IList<IProfilePoint> points = editSession.GetProfilePoints();
        ResetEditedPoints(points);
        editSession.ResetPoints();
        BeginEdit();
        editSession.End();
        if (HasValidSegment(points))
        {
            profileEditor.HandlePointRemoval(points);
            RemoveConsumedPoints();
            viewController.ShowView();
        }
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Selection);
    }

    /// <summary>
    /// Clears the curve index in its own transaction, then commits the segment manager.
    /// </summary>
    private void RemoveConsumedPoints()
    {
        Transaction transaction = new Transaction(document);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193610421));
            curveIndex.Clear();
            transaction.Commit();
            segmentManager.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private bool HasValidSegment(IList<IProfilePoint> points)
    {
        return points.Any(IsValidSegment);
    }

    /// <summary>
    /// For SurveyPointItem points, Execute clears the highlight flag and the highlight settings, so
    /// this removes all their highlights in a single transaction.
    /// </summary>
    private void ResetEditedPoints(IList<IProfilePoint> points)
    {
        Transaction transaction = new Transaction(document);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193610409));
            foreach (IProfilePoint item in points)
            {
                item.Execute();
            }
            transaction.Commit();
            segmentManager.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// Uses the same transaction pattern and name lookup as ResetEditedPoints, wrapping only
    /// editSession.Begin.
    /// </summary>
    private void BeginEdit()
    {
        Transaction transaction = new Transaction(document);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193610409));
            editSession.Begin();
            transaction.Commit();
            segmentManager.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// Gives null when the segment manager creates no segment, and ProjectPoints then filters that
    /// point out.
    /// </summary>
    private Autodesk.Revit.DB.XYZ ProjectPoint(Autodesk.Revit.DB.XYZ point)
    {
        return segmentManager.CreateSegment(point)?.Position;
    }

    private bool IsValidSegment(IProfilePoint point)
    {
        return segmentManager.IsValidSegment(point);
    }
}

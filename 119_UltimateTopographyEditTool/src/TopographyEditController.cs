/*
 * Runs an interactive point-picking session as a loop over the mode held by
 * ServiceContainer.GetActiveUIDocument(). Initialize stores the Revit document objects and sets
 * the mode to Primary. RunModeLoop then calls the handler for the current mode until it reaches a
 * mode that ends the loop, and each handler steers the loop by setting the next mode. Picked point
 * pairs go to the settings store and the batch processor, and picking for update follows; imported
 * points are executed, processed and passed to the profile editor. After the loop, unless a stop
 * was requested, pending points are imported and the batch is committed in a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditController : IRunnable
{
    private readonly IBatchProcessor batchProcessor;
    private readonly IFamilyInserter familyInserter;
    private readonly ISettingsStore settingsStore;
    private readonly ISegmentManager segmentManager;
    private readonly IProfileEditor profileEditor;
    private readonly IViewController viewController;
    private readonly IEditFilter editFilter;
    private readonly IViewChangeManager viewChangeManager;
    private readonly IToolViewController toolViewController;
    private readonly ICurveIndex curveIndex;
    private readonly IAppHost appHost;
    private readonly IOptionsHolder optionsHolder;
    private readonly ISelectionFilterFactory selectionFilterFactory;

    private Document document;

    private UIApplication uiApplication;

    private UIDocument uiDocument;

    public TopographyEditController(
        IBatchProcessor displayedListHolder,
        IFamilyInserter familyInserter,
        ISettingsStore meshAndLinesViewBuilder,
        ISegmentManager xyzComparer,
        IProfileEditor pointSolidDictionaryCreator,
        IViewController mainModeChanger,
        IEditFilter globalPointHolder,
        IViewChangeManager viewChangeManager,
        IToolViewController appComponents,
        ICurveIndex exceptionMessageShower,
        IAppHost updateLockedPointsGuiEventLauncher,
        IOptionsHolder documentRegenerator,
        ISelectionFilterFactory setInitialKadastrySelectionFilter)
    {
        this.batchProcessor = displayedListHolder;
        this.familyInserter = familyInserter;
        this.settingsStore = meshAndLinesViewBuilder;
        this.segmentManager = xyzComparer;
        this.profileEditor = pointSolidDictionaryCreator;
        this.viewController = mainModeChanger;
        this.editFilter = globalPointHolder;
        this.viewChangeManager = viewChangeManager;
        this.toolViewController = appComponents;
        this.curveIndex = exceptionMessageShower;
        this.appHost = updateLockedPointsGuiEventLauncher;
        this.optionsHolder = documentRegenerator;
        this.selectionFilterFactory = setInitialKadastrySelectionFilter;
    }

    public void Run(UIApplication uiApplication)
    {
        Initialize(uiApplication);
        // Blocks until ProcessCurrentMode returns true. The document fields set by Initialize are
        // used by every later step.
        RunModeLoop();

        if (ShouldStop())
        {
            return;
        }

        ImportPendingPoints();

        CommitBatch();
    }

    private bool ShouldStop()
    {
        return appHost.IsStopRequested();
    }

    private void ImportPendingPoints()
    {
        // Nothing is imported when the loop ended in Start, when the batch holds no points, or
        // when point editing is disabled.
        var previousMode = ServiceContainer.GetActiveUIDocument().GetState();

        if (previousMode.Equals(CommandId.Start))
        {
            return;
        }

        if (!batchProcessor.GetPoints().Any())
        {
            return;
        }

        if (!editFilter.IsEnabled(global::Controls.SelectedElementKind.Point))
        {
            return;
        }

        // Saved because ImportPoints always sets Primary at its end; restoring it keeps the mode
        // that was current before the import.
        CommandId currentMode = ServiceContainer.GetActiveUIDocument().GetState();

        ImportPoints();

        ServiceContainer.GetActiveUIDocument().SetState(currentMode);
    }

    private void CommitBatch()
    {
        using Transaction Transaction = new Transaction(document);
        // ProcessAll, FlushBatch and CompleteBatch run in this order inside one transaction, and
        // ResetOptions runs only after the commit.
        Transaction.Start(StringResolver.Lookup2(-1193610369));

        batchProcessor.ProcessAll();
        batchProcessor.FlushBatch();
        batchProcessor.CompleteBatch();

        Transaction.Commit();
        optionsHolder.ResetOptions();
    }

    private void RunModeLoop()
    {
        // The body is empty because ProcessCurrentMode does the work. A handler that leaves the
        // mode unchanged is simply called again on the next pass.
        while (!ProcessCurrentMode())
        {
        }
    }

    private void Initialize(UIApplication application)
    {
        document = application.ActiveUIDocument.Document;
        uiApplication = application;
        uiDocument = application.ActiveUIDocument;

        // Primary makes the first pass of the loop call PickPoints.
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Primary);
        batchProcessor.ProcessDocument(document);
    }

    private bool ProcessCurrentMode()
    {
        // Auto, Start, Edit and any unlisted mode end the loop; every other listed mode runs its
        // handler and continues. When points are picked, the mode moves from Primary to Updating
        // to PickingForUpdate.
        switch (ServiceContainer.GetActiveUIDocument().GetState())
        {
            case CommandId.Primary:
                PickPoints();
                return false;

            case CommandId.PickingForUpdate:
                PickElementForUpdate();
                return false;

            case CommandId.Updating:
                StartPickingForUpdate();
                return false;

            case CommandId.Importing:
                ImportPoints();
                return false;

            case CommandId.Export:
                OpenExport();
                return false;

            case CommandId.Auto:
                return true;

            case CommandId.Start:
                return true;

            case CommandId.Edit:
                return true;

            case CommandId.EditPolygonLinesMode:
                OpenPolygonLinesEditor();
                return false;

            default:
                return true;
        }
    }

    private void OpenPolygonLinesEditor()
    {
        // The mode is reset to Primary before the view is shown, so the loop goes back to
        // PickPoints next unless the view changes the mode.
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Primary);
        viewController.ShowPolygonLinesEditor();
    }

    private void OpenExport()
    {
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Primary);
        viewController.ShowExport();
    }

    private void ImportPoints()
    {
        // The same list is used after execution and processing, so the validity check sees the
        // points as they are after both steps.
        var importedListOfPoints = batchProcessor.GetPoints();

        ExecutePoints(importedListOfPoints);

        // Runs between the two transactions, outside either of them.
        batchProcessor.CompleteBatch();

        ProcessAllPoints();

        if (HasValidPoints(importedListOfPoints))
        {
            // Skipped when no point passes IsValidSegment; the mode is set back to Primary either
            // way.
            profileEditor.HandlePointRemoval(importedListOfPoints);

            RebuildCurveIndex();

            viewController.ShowMainView();
        }

        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Primary);
    }

    private void RebuildCurveIndex()
    {
        using Transaction Transaction = new Transaction(document);
        Transaction.Start(StringResolver.Lookup2(-1193610421));

        curveIndex.Rebuild();

        Transaction.Commit();
        optionsHolder.ResetOptions();
    }

    private bool HasValidPoints(IList<IProfilePoint> points)
    {
        return points.Any(IsValidPoint);
    }

    private void ExecutePoints(IList<IProfilePoint> points)
    {
        using Transaction Transaction = new Transaction(document);
        Transaction.Start(StringResolver.Lookup2(-1193610861));

        foreach (IProfilePoint Point in points)
        {
            Point.Execute();
        }

        Transaction.Commit();
        optionsHolder.ResetOptions();
    }

    private void ProcessAllPoints()
    {
        using Transaction Transaction = new Transaction(document);
        Transaction.Start(StringResolver.Lookup2(-1193610409));

        batchProcessor.ProcessAll();

        Transaction.Commit();
        optionsHolder.ResetOptions();
    }

    private void StartPickingForUpdate()
    {
        // The returned points are discarded. The mode change makes the next pass call
        // PickElementForUpdate.
        _ = batchProcessor.GetPoints();
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.PickingForUpdate);
    }

    private void PickElementForUpdate()
    {
        try
        {
            // PickObject waits until the user picks an element that passes the multicategory
            // filter, or cancels. The picked reference is discarded, and this method does not
            // change the mode after a successful pick.
            ServiceContainer.GetActiveUIDocument().SetState(PickState.Enabled);
            _ = uiDocument.Selection.PickObject(ObjectType.Element, selectionFilterFactory.CreateMulticategoryPickFilter());
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            // When SetPreviousView returns false, the tool's own view is shown instead; the mode
            // is not changed here.
            if (!viewChangeManager.SetPreviousView())
            {
                toolViewController.ShowView();
            }
        }
        catch
        {
            // Other exceptions, such as the cancellation Revit raises when the user presses
            // Escape, end update picking: the batch is committed, the stored points are cleared
            // and the mode returns to Primary. In any other mode, only picking is disabled.
            if (ServiceContainer.GetActiveUIDocument().GetState().Equals(CommandId.PickingForUpdate))
            {
                ServiceContainer.GetActiveUIDocument().SetState(CommandId.Primary);
                CommitBatch();
                ClearPoints();
                ServiceContainer.GetActiveUIDocument().SetState(PickState.Disabled);
                return;
            }

            ServiceContainer.GetActiveUIDocument().SetState(PickState.Disabled);
        }
    }

    private void ClearPoints()
    {
        settingsStore.ClearPoints();
    }

    private void PickPoints()
    {
        // Points stored by the previous pass are cleared before new ones are requested.
        this.ClearPoints();

        var pointsToImport = GetPointsToImport();

        if (!pointsToImport.Any())
        {
            return;
        }

        // Updating makes the next pass call StartPickingForUpdate.
        ServiceContainer.GetActiveUIDocument().SetState(CommandId.Updating);

        settingsStore.SetPoints(pointsToImport);
        batchProcessor.ProcessPoints(pointsToImport);
    }

    private IList<XYZ> GetPointsToImport()
    {
        var pointsToImport = InsertPoints();

        // An empty insert while still in Primary ends the session: the mode becomes Edit and
        // MainMode becomes Start, which stops the loop.
        if (!pointsToImport.Any())
        {
            if (!ServiceContainer.GetActiveUIDocument().GetState().Equals(CommandId.Primary))
            {
                return new List<XYZ>();
            }

            ServiceContainer.GetActiveUIDocument().SetState(CommandId.Edit);
            ServiceContainer.GetActiveUIDocument().MainMode = MainMode.Start;

            return new List<XYZ>();
        }

        // An invalid pair returns an empty list with the mode still Primary, so PickPoints runs
        // again and the user picks anew.
        if (!ArePointsValid(pointsToImport))
        {
            return new List<XYZ>();
        }

        return SnapFirstPoint(pointsToImport);
    }

    private IList<XYZ> SnapFirstPoint(IList<XYZ> points)
    {
        // The first point is replaced by the point of the segment that CreateSegment returns; a
        // null segment or point gives an empty list. Only the first two points are returned.
        var createdPoint = segmentManager.CreateSegment(points.First())?.GetPoint();

        if (createdPoint == null)
        {
            return new List<XYZ>();
        }

        return new List<XYZ> { createdPoint, points[1] };
    }

    private bool ArePointsValid(IList<XYZ> points)
    {
        // Assumes at least two points, since points[1] is read; an empty list never reaches here.
        // Both points must be valid and lie more than 0.0032808398950131233 apart, so two equal
        // points return false.
        var firstPoint = points.First();

        if (!segmentManager.IsValidPoint(firstPoint))
        {
            return false;
        }

        var secondPoint = points[1];

        if (!segmentManager.IsValidPoint(secondPoint))
        {
            return false;
        }

        return firstPoint.DistanceTo(secondPoint) > 0.0032808398950131233;
    }

    private IList<XYZ> InsertPoints()
    {
        var allPointsToImport = familyInserter.InsertPoints(uiApplication);
        return allPointsToImport;
    }

    private bool IsValidPoint(IProfilePoint point)
    {
        return segmentManager.IsValidSegment(point);
    }
}

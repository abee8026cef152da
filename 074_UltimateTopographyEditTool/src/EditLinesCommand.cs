/*
 * Runs an interactive loop in which the user picks two points and a surface builder is set up from
 * them. The first point is snapped to a point the manager finds, and the second is kept as picked.
 * Initialize sets the Undo state. Undo picks points and moves to PointsSelected, ShowPreview moves
 * to WaitForChoice, and the create, select and delete states each return to Undo. The loop stops
 * on Setup, Close, RestartForSelection or unlisted values. After that, pending edits are applied
 * from the builder's points and the topography is refreshed in a transaction.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The collaborators are fixed at construction. The document fields stay null until OnCommand calls
/// Initialize, and every transaction below depends on them.
/// </summary>
internal sealed class EditLinesCommand : IAppCommand
{
    private readonly ITopoSurfaceBuilder surfaceBuilder;
    private readonly IFamilyInserter familyInserter;
    private readonly IPropertyBinder propertyBinder;
    private readonly ITopoPointManager pointManager;
    private readonly ITopoPointEditor pointEditor;
    private readonly ITopoPointSink pointSink;
    private readonly IEditCommandRunner commandRunner;
    private readonly IChangeTracker changeTracker;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;
    private readonly IPanelHost panelHost;
    private Document document;
    private UIApplication uiApplication;
    private UIDocument uiDocument;

    public EditLinesCommand(ITopoSurfaceBuilder builder, IFamilyInserter inserter, IPropertyBinder binder, ITopoPointManager topoPointManager, ITopoPointEditor topoPointEditor, ITopoPointSink topoPointSink, IEditCommandRunner runner, IChangeTracker tracker, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewManager, IPanelHost host)
    {
        surfaceBuilder = builder;
        familyInserter = inserter;
        propertyBinder = binder;
        pointManager = topoPointManager;
        pointEditor = topoPointEditor;
        pointSink = topoPointSink;
        commandRunner = runner;
        changeTracker = tracker;
        viewChangeManager = viewManager;
        panelHost = host;
    }

    /// <summary>
    /// Initialize must come first because it sets the document and the Undo state.
    /// ApplyPendingChanges reads the state the loop ended on. RefreshTopo runs on every exit.
    /// </summary>
    public void OnCommand(UIApplication application)
    {
        Initialize(application);

        RunLoop();
        
        ApplyPendingChanges();

        RefreshTopo();
    }

    private void ApplyPendingChanges()
    {
        // Pending edits are skipped on a Close exit, when the builder returns no points, or when
        // the change tracker's check returns false.
        if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.Close)) return;

        if (!surfaceBuilder.__n7b4373696a0d775cec2e203c().Any()) return;

        if (!changeTracker.__nd6203ebbea47f01fc29adecb()) return;

        // CreateLines always sets Undo, so the loop's exit state is saved and then restored
        // afterwards.
        var state = ServiceLocator.ent().__n8953ea93744c27820724bf5a();

        CreateLines();

        ServiceLocator.ent().__n8953ea93744c27820724bf5a(state);
    }

    private void RefreshTopo()
    {
        // Clearing the preview, saving and undoing share one transaction. The finally block
        // disposes it, so an exception leaves it uncommitted.
        var transaction = new Transaction(document);

        try
        {
            transaction.Start(ResourceCache.bhv(2099181000));

            surfaceBuilder.ClearPreview();
            surfaceBuilder.SaveTopo();
            surfaceBuilder.UndoTopo();

            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    private void RunLoop()
        {
        while (!ProcessState()) { } ;
    }

    private void Initialize(UIApplication application)
    {
        document = application.ActiveUIDocument.Document;
        uiApplication = application;
        uiDocument = application.ActiveUIDocument;
        
        // Undo is the case that asks for points, so the loop starts by picking.
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Undo);
        pointSink.__n9723f2672238588e58586764();
        surfaceBuilder.InitializeSurface(document);
    }

    private bool ProcessState()
    {
        // Cases returning false keep looping. Setup, Close, RestartForSelection and unlisted
        // values stop the loop and leave the state unchanged for ApplyPendingChanges.
        switch (ServiceLocator.ent().__n8953ea93744c27820724bf5a())
        {
            case CommandId.Undo:
                StartEditing();
                return false;
            case CommandId.WaitForChoice:
                AwaitChoice();
                return false;
            case CommandId.PointsSelected:
                ShowPreview();
                return false;
            case CommandId.CreateProcess:
                CreateLines();
                return false;
            case CommandId.SelectProcess:
                SelectLines();
                return false;
            case CommandId.Setup:
                return true;
            case CommandId.Close:
                return true;
            case CommandId.RestartForSelection:
                return true;
            case CommandId.DeleteProcess:
                DeleteLines();
                return false;
            default:
                return true;
        }
    }

    private void DeleteLines()
    {
        // Aborts the edit command, refreshes the topography, and returns to Undo for a new pick.
        commandRunner.Abort();
        
        RefreshTopo();
        
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Undo);
    }

    private void SelectLines()
    {
        // Runs the edit command, refreshes the topography, and goes back to Undo for the next
        // pair.
        commandRunner.RunCommand();
        RefreshTopo();
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Undo);
    }

    private void CreateLines()
    {
        // The builder's points are cleared in a transaction, passed to the point editor and sink,
        // and the builder's topo is undone. The preview is then cleared in its own transaction,
        // and the state ends at Undo.
        var points = surfaceBuilder.__n7b4373696a0d775cec2e203c();
        this.ClearPoints(points);
        
        
        pointEditor.__n9c7030d70ccffe07a75647f2(points);
        pointSink.AcceptTopoPoints(points);
        surfaceBuilder.UndoTopo();
        
        ResetPreview();

        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Undo);
    }

    private void ClearPoints(System.Collections.Generic.IList<ITopoPoint> points)
    {
        var transaction = new Transaction(document);
        // One transaction covers every ClearPoint call, so a throw during any of them leaves all
        // of the clears uncommitted.
        try
        {
            transaction.Start(ResourceCache.bhv(2099180250));
            foreach (var point in points)
            {
                point.ClearPoint();
            }
            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    private void ResetPreview()
    {
        var transaction = new Transaction(document);

        try
        {
            transaction.Start(ResourceCache.bhv(2099181012));

            surfaceBuilder.ClearPreview();

            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    private void ShowPreview()
    {
        // The returned list is not used here. Only the move to WaitForChoice decides the next
        // pass.
        surfaceBuilder.__n7b4373696a0d775cec2e203c();
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.WaitForChoice);
    }

    private void AwaitChoice()
    {
        try
        {
            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CacheStore.SelectElementsInAnotherView);

            // The pick blocks until the user picks or the pick is interrupted. An
            // InvalidOperationException tries to restore the previous view and resets the panel
            // only if that fails.
            uiDocument.Selection.PickObject(ObjectType.Nothing);
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
        {
            if (!viewChangeManager.SetPreviousView())
            {
                panelHost.ResetContent();

            }
        }
        catch
        {
            // Any other exception, such as a cancelled pick, goes back to Undo, refreshes the
            // topography and resets the limits, but only while the state is still WaitForChoice.
            if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.WaitForChoice))
            {
                ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Undo);
                RefreshTopo();
                this.ResetLimits();
                ServiceLocator.ent().__n8953ea93744c27820724bf5a(CacheStore.Start);
                return;
            }

            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CacheStore.Start);
        }
    }

    /// <summary>
    /// Called before each pick and after an interrupted wait, so every new pair starts from the
    /// binder's reset values.
    /// </summary>
    private void ResetLimits()
    {
        propertyBinder.__n27f9c202ee0aa26125352eee();
    }

    private void StartEditing()
    {
        this.ResetLimits();
        
        var points = this.PickPoints();

        // An empty result leaves the state at Undo, so the pick repeats, or at
        // RestartForSelection, set by PickPoints, which ends the loop.
        if (!points.Any()) return;

        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.PointsSelected);
        // The binder receives the pair before the surface builder is initialized from it.
        propertyBinder.__n1f07081e1746e12edba6b722(points);
        surfaceBuilder.InitializeSurface(points);
    }

    /// <summary>
    /// Returns two points or an empty list. Here no count check follows resolving, because
    /// ResolvePoints itself yields either a pair or nothing.
    /// </summary>
    private System.Collections.Generic.IList<XYZ> PickPoints()
    {
        var picked = this.RequestPoints();

        if (!picked.Any())
        {
            // An empty pick while the state is still Undo sets RestartForSelection, which ends the
            // loop, and sets MainMode to the Start value of the ToolStep alias.
            if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.Undo))
            {
                ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.RestartForSelection);
                ServiceLocator.ent().MainMode = ToolModes.ToolStep.Start;
            }

            return new System.Collections.Generic.List<XYZ>();
        }

        if (!ArePointsValid(picked)) return new System.Collections.Generic.List<XYZ>();
        
        return this.ResolvePoints(picked);
    }

    /// <summary>
    /// Only the first point is replaced by the point the manager finds. The second is kept as
    /// picked. Example: if the first pick matches nothing, the result is empty and StartEditing
    /// returns, so the Undo case runs again.
    /// </summary>
    private System.Collections.Generic.IList<XYZ> ResolvePoints(System.Collections.Generic.IList<XYZ> points)
    {
        var resolved = pointManager.FindPoint(points.First())?.__n92aa77eb7c706471323250e4();

        return resolved == null ? new System.Collections.Generic.List<XYZ>() : new System.Collections.Generic.List<XYZ>{resolved, points[1]};
    }

    /// <summary>
    /// Needs at least two entries. The pair fails if the manager's check returns true for either
    /// point, or if the points are no more than 0.0032808398950131233 apart. For example, 0.002
    /// fails and 0.01 passes.
    /// </summary>
    private bool ArePointsValid(System.Collections.Generic.IList<XYZ> points)
    {
        var f = points.First();
        if (pointManager.__nce832c1c22e848a254f51405(f)) return false;
        
        var s = points[1];
        if (pointManager.__nce832c1c22e848a254f51405(s)) return false;
        
        return f.DistanceTo(s) > 0.0032808398950131233;
    }

    private System.Collections.Generic.IList<XYZ> RequestPoints()
    {
        return familyInserter.InsertPoints(uiApplication);
    }
}

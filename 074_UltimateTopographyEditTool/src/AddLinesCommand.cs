/*
 * Runs an interactive loop in which the user picks two points, the topography editor is set up
 * from them, and on request the editor's points are cleared, passed to the point editor and handed
 * to the point sink. The entry method first initializes the sink and editor. It then calls
 * ProcessState until a state ends the loop, applies any pending edits, and finally refreshes the
 * topography inside a transaction. Every step shares one state value, read and written through
 * ServiceLocator.ent().__n8953ea93744c27820724bf5a. Each handler sets the next state, and the loop
 * stops on Setup, Close, RestartForSelection or any value the switch does not list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The collaborators arrive through the constructor and never change, while the three Revit fields
/// below are only set when the entry method runs.
/// </summary>
internal sealed class AddLinesCommand : IIdleHandler
{
    private readonly ITopoEditor editor;
    private readonly ITopoPointSink pointSink;
    private readonly ITopoPointEditor pointEditor;
    private readonly IFamilyInserter familyInserter;
    private readonly ITopoPointManager pointManager;
    private readonly IPropertyBinder propertyBinder;
    private readonly IEditCommandRunner commandRunner;
    private readonly IChangeTracker changeTracker;
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewChangeManager;
    private readonly IPanelHost panelHost;

    /// <summary>
    /// Set in Initialize. RefreshTopo, ClearPoints and ResetEditor open transactions on this
    /// document, so none of them may run before Initialize.
    /// </summary>
    private Document document;
    private UIDocument uiDocument;
    private UIApplication uiApplication;

    public AddLinesCommand(ITopoEditor topoEditor, ITopoPointSink topoPointSink, ITopoPointEditor topoPointEditor, IFamilyInserter inserter, ITopoPointManager topoPointManager, IPropertyBinder binder, IEditCommandRunner runner, IChangeTracker tracker, UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS.IViewChangeManager viewManager, IPanelHost host)
    {
        editor = topoEditor;
        pointSink = topoPointSink;
        pointEditor = topoPointEditor;
        familyInserter = inserter;
        pointManager = topoPointManager;
        propertyBinder = binder;
        commandRunner = runner;
        changeTracker = tracker;
        viewChangeManager = viewManager;
        panelHost = host;
    }

    /// <summary>
    /// The order matters. Initialize sets the document fields and the Start state that the loop
    /// dispatches on first. ApplyPendingChanges reads the state the loop ended in. RefreshTopo runs
    /// last even when nothing was applied.
    /// </summary>
    public void __nddb16f258e05fbbe1f8b627a(UIApplication application)
    {
        Initialize(application);

        RunLoop();
        
        ApplyPendingChanges();

        RefreshTopo();
    }

    private void ApplyPendingChanges()
    {
        // Nothing is applied when the loop ended on Close, when the editor holds no points, or
        // when the change tracker's check returns false.
        if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.Close)) return;

        if (!editor.GetPoints().Any()) return;
        
        if (!changeTracker.__nd6203ebbea47f01fc29adecb()) return;

        // CreateLines always leaves the state at Start, so the exit state is saved here and
        // restored afterwards. This keeps the value the loop ended on, such as Setup or
        // RestartForSelection, for whoever reads it next.
        var state = ServiceLocator.ent().__n8953ea93744c27820724bf5a();

        CreateLines();
        
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(state);
    }

    private void Initialize(UIApplication application)
    {
        uiApplication = application;
        document = application.ActiveUIDocument.Document;
        uiDocument = application.ActiveUIDocument;
        
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
        pointSink.__n9723f2672238588e58586764();
        editor.EditTopo(document);
    }

    private void RefreshTopo()
    {
        // The four editor calls share one transaction. The finally block disposes it whether or
        // not Commit was reached, so a throwing call leaves it uncommitted.
        var transaction = new Transaction(document);
        
        try
        {
            transaction.Start(ResourceCache.bhv(2099181000));
        
            editor.ResetEditor();
            editor.CommitEdits();
            editor.EditTopo();
            editor.__nd278ffcefe57418575a89f0b();
        
            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }

    /// <summary>
    /// Each handler does one step and records the next state, so the loop re-reads the state on
    /// every pass and stops only when ProcessState returns true.
    /// </summary>
    private void RunLoop()
    {
        while (!ProcessState()) { } ;
    }

    private bool ProcessState()
    {
        // Cases returning false keep the loop going. Setup, Close, RestartForSelection and
        // unlisted values stop it and leave the state unchanged for ApplyPendingChanges.
        switch (ServiceLocator.ent().__n8953ea93744c27820724bf5a())
        {
            case CommandId.Start:
                StartAdding();
                return false;
            case CommandId.WaitForChoice:
                AwaitChoice();
                return false;
            case CommandId.PointsInserted:
                ProcessInsertedPoints();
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
        // Aborts the running edit command and refreshes the topography, then returns to Start so
        // the next pass asks for new points.
        commandRunner.Abort();
        
        RefreshTopo();
        
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
    }

    private void StartAdding()
    {
        propertyBinder.SetLimit(0d);
        propertyBinder.SetLimitIndex(0);

        var points = PickPoints();

        // PickPoints returns an empty list on every failure. In that case the state stays at
        // Start, so the pick repeats, or becomes RestartForSelection if PickPoints set it, which
        // ends the loop.
        if (!points.Any()) return;
        
        // The state moves to PointsInserted before the editor receives the points, so the next
        // pass runs ProcessInsertedPoints.
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.PointsInserted);
        
        editor.EditTopo(points);
    }

    /// <summary>
    /// Returns exactly two resolved points or an empty list. Example: two picks 0.01 apart, neither
    /// rejected by the manager, that both resolve give two items. If one of them fails to resolve,
    /// ResolvePoints yields one item and the count check turns the result into an empty list.
    /// </summary>
    private IList<XYZ> PickPoints()
    {
        var picked = RequestPoints();

        if (!picked.Any())
        {
            // An empty pick while the state is still Start sets RestartForSelection, which ends
            // the loop, and sets MainMode back to the Start value of the ToolStep alias.
            if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.Start))
            {
                ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.RestartForSelection);
                ServiceLocator.ent().MainMode = ToolModes.ToolStep.Start;
            }

            return new List<XYZ>();
        }

        if (!ArePointsValid(picked)) return new List<XYZ>();

        var resolved = ResolvePoints(picked);
        
        return resolved.Count != 2 ? new List<XYZ>() : resolved;
    }

    private IList<XYZ> ResolvePoints(IList<XYZ> points)
    {
        // ResolvePoint returns null for a point the manager cannot find, and those entries are
        // dropped, so the result can be shorter than the input.
        return points.Select(ResolvePoint).Where(point => point != null).ToList();
    }

    /// <summary>
    /// Reads the first and second entries, so it needs at least two points. The pair is rejected
    /// when the manager's check returns true for either point, or when the points are no more than
    /// 0.0032808398950131233 apart. Example: a distance of 0.002 fails and a distance of 0.01
    /// passes.
    /// </summary>
    private bool ArePointsValid(IList<XYZ> points)
    {
        var f = points.First();
        if (pointManager.__nce832c1c22e848a254f51405(f)) return false;
        
        var s = points[1];
        if (pointManager.__nce832c1c22e848a254f51405(s)) return false;
        
        return f.DistanceTo(s) > 0.0032808398950131233;
    }

    private IList<XYZ> RequestPoints()
    {
        return familyInserter.InsertPoints(uiApplication);
    }

    
    private void ProcessInsertedPoints()
    {
        var (index, limit) = propertyBinder.__n1f07081e1746e12edba6b722();

        // The editor's result picks the branch. True waits for the user's choice. False returns to
        // Start and refreshes the topography before the next pick.
        if (editor.EditTopo(index, limit))
        {
            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.WaitForChoice);
        }
        else
        {
            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
            RefreshTopo();
        }
    }

    private void SelectLines()
    {
        // Runs the edit command, refreshes the topography, and goes back to Start for the next
        // pair.
        commandRunner.RunCommand();
        RefreshTopo();
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
    }

    private void AwaitChoice()
    {
        try
        {
            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CacheStore.SelectElementsInAnotherView);

            // The pick blocks until the user picks something or the pick is interrupted. The catch
            // blocks decide what happens next. A Revit InvalidOperationException first tries to
            // restore the previous view and resets the panel only if that fails.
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
            // For any other exception, such as a cancelled pick, the code returns to Start and
            // refreshes only while the state is still WaitForChoice. Otherwise it writes
            // CacheStore.Start.
            if (ServiceLocator.ent().__n8953ea93744c27820724bf5a().Equals(CommandId.WaitForChoice))
            {
                ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
                RefreshTopo();

                return;
            }

            ServiceLocator.ent().__n8953ea93744c27820724bf5a(CacheStore.Start);
        }
    }

    private void CreateLines()
    {
        // Clears the points in their own transaction before the point editor and sink receive
        // them. The editor is then edited again and reset in a separate transaction, and the state
        // always ends at Start.
        var points = editor.GetPoints();
        
        ClearPoints(points);
        
        pointEditor.__n9c7030d70ccffe07a75647f2(points);
        pointSink.AcceptTopoPoints(points);

        editor.EditTopo();
        ResetEditor();
        editor.__nd278ffcefe57418575a89f0b();
        
        ServiceLocator.ent().__n8953ea93744c27820724bf5a(CommandId.Start);
    }

    private void ClearPoints(System.Collections.Generic.IList<ITopoPoint> points)
    {
        // All points are cleared inside one transaction, so if ClearPoint throws for any of them,
        // none of the clears is committed.
        var transaction = new Transaction(document);
        try
        {
            transaction.Start(ResourceCache.bhv(2099181012));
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

    private void ResetEditor()
    {
        var transaction = new Transaction(document);

        try
        {
            transaction.Start(ResourceCache.bhv(2099181012));

            editor.ResetEditor();

            transaction.Commit();
        }
        finally
        {
            transaction?.Dispose();
        }
    }
    
    /// <summary>
    /// Returns null when the manager finds no match, and ResolvePoints drops those entries.
    /// </summary>
    private XYZ ResolvePoint(XYZ point)
    {
        return pointManager.FindPoint(point)?.__n92aa77eb7c706471323250e4();
    }
}

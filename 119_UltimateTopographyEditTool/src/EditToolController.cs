/*
 * Runs an interactive editing loop over the active Revit document. GetStatus binds the active
 * document and puts the shared state from ServiceContainer.GetActiveUIDocument() into Pick and
 * Active, then loops HandleUserInput until it returns true. Each handler leaves the loop running
 * by returning false, usually after setting the state back to Pick. Each document change runs in
 * its own Transaction and is followed by segmentManager.Commit. When the loop ends and
 * RequiresSaveBeforeCancel reports false, a final SaveChanges and ReleaseReferences run.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class EditToolController(
    ISelectionFilterFactory selectionFilterFactory,
    ISettingsStore settingsStore,
    IProfileEditor profileEditor,
    IViewController viewController,
    IEditFilter editFilter,
    IReferenceHandler referenceHandler,
    IViewChangeManager viewChangeManager,
    IToolViewController toolViewController,
    ICurveIndex curveIndex,
    ISegmentManager segmentManager,
    IAppHost appHost
    ) : IAppStatus
{
    /// <summary>
    /// Set by InitializeToolEnvironment; every method that opens a Transaction depends on it
    /// running first.
    /// </summary>
    private UIDocument uiDocument;
    private Document document;

    public (bool, bool) GetStatus(UIApplication uiApp)
    {
        InitializeToolEnvironment(uiApp);
        // Whatever happens inside, the result is always (false, false).
        return RunToolInternal();
    }

    private void InitializeToolEnvironment(UIApplication uiApp)
    {
        uiDocument = uiApp.ActiveUIDocument;
        document = uiApp.ActiveUIDocument.Document;

        // Starting in Pick means the first pass of the loop goes to StartReEditWithPick.
        ServiceContainer.GetActiveUIDocument().Start(CommandId.Pick);
        ServiceContainer.GetActiveUIDocument().Start(ToolStatus.Active);
        settingsStore.SetTolerance(0.5);
    }

    private (bool, bool) RunToolInternal()
    {
        while (!HandleUserInput()) ;

        if (!IsSaved())
        {
            // ReleaseReferences runs after SaveChanges even when SaveChanges returned early.
            SaveChanges();
            ReleaseReferences();
        }

        return (false, false);
    }

    private bool IsSaved()
    {
        return appHost.RequiresSaveBeforeCancel();
    }

    private void SaveChanges()
    {
        if (ServiceContainer.GetActiveUIDocument().GetCurrentExecutionState().Equals(CommandId.Cancel))
            return;

        if (!referenceHandler.IsSceneAvailable())
            return;

        if (!editFilter.TryPick(global::Controls.SelectedElementKind.Point))
            return;

        // StartEditing switches the state to Pick, so the state found here is put back afterwards.
        var previousState = ServiceContainer.GetActiveUIDocument().GetCurrentExecutionState();
        StartEditing();
        ServiceContainer.GetActiveUIDocument().Start(previousState);
    }

    private void ReleaseReferences()
    {
        using var t1 = new Transaction(document);
        t1.Start(StringResolver.Lookup2(-1193607428));
        referenceHandler.Release();
        t1.Commit();
        segmentManager.Commit();
    }

    /// <summary>
    /// Returning true ends the loop in RunToolInternal; false keeps it going.
    /// </summary>
    private bool HandleUserInput()
    {
        if (ServiceContainer.GetActiveUIDocument().GetCurrentStatus().Equals(ToolStatus.Closed))
            return true;

        if (!ServiceContainer.GetActiveUIDocument().IsToolRunning())
            return true;

        switch (ServiceContainer.GetActiveUIDocument().GetCurrentExecutionState())
        {
            case CommandId.Pick:
                return StartReEditWithPick();

            case CommandId.Reset:
                return ResetReferences();

            case CommandId.Apply:
                return StartEditing();

            case CommandId.Remove:
                return CloseToolAndDeleteElements();

            case CommandId.StandBy:
                return StartToStandBy();
        }

        // A state with no case above also ends the loop.
        return true;
    }

    private bool StartToStandBy()
    {
        ServiceContainer.GetActiveUIDocument().Start(CommandId.Pick);
        viewController.Show();
        return false;
    }

    private bool CloseToolAndDeleteElements()
    {
        ServiceContainer.GetActiveUIDocument().Start(CommandId.Pick);
        viewController.RemoveSceneModel();
        return false;
    }

    private bool StartEditing()
    {
        // Nodes are collected before the state changes, and StartEditing resets it to Pick even
        // when it finds nothing.
        var nodes = GetSelectedTopographyNodes();
        ServiceContainer.GetActiveUIDocument().Start(CommandId.Pick);

        if (!nodes.Any())
            return false;

        // References are released before editing; an empty selection returns above and leaves them
        // held.
        ReleaseReferences();
        settingsStore.SetTolerance(0.5);

        // A single valid node is enough, and then every collected node goes to HandlePointRemoval,
        // not only the valid ones.
        if (HasValidSegments(nodes))
        {
            profileEditor.HandlePointRemoval(nodes);
            RebuildCurveIndex();
            viewController.UpdateView();
        }

        return false;
    }

    private bool HasValidSegments(IList<IProfilePoint> nodes) => nodes.Any(IsValidSegment);

    private void RebuildCurveIndex()
    {
        using var t2 = new Transaction(document);
        t2.Start(StringResolver.Lookup2(-1193621079));
        curveIndex.Rebuild();
        t2.Commit();
        segmentManager.Commit();
    }

    private IList<IProfilePoint> GetSelectedTopographyNodes()
    {
        using var t3 = new Transaction(document);
        t3.Start(StringResolver.Lookup2(-1193608049));

        var nodes = referenceHandler.CollectPoints();

        t3.Commit();
        return nodes;
    }

    private bool StartReEditWithPick()
    {
        var reference = PickReference();
        // With no reference the state stays unchanged, so the next pass picks again.
        if (reference == null)
            return false;

        using var t4 = new Transaction(document);
        t4.Start(StringResolver.Lookup2(-1193608033));
        referenceHandler.HandleReference(reference);
        t4.Commit();
        segmentManager.Commit();
        return false;
    }

    private bool ResetReferences()
    {
        using (var t5 = new Transaction(document))
        {
            t5.Start(StringResolver.Lookup2(-1193610391));
            referenceHandler.Reset();
            t5.Commit();
            segmentManager.Commit();
        }

        // After the reset, control goes back to picking.
        ServiceContainer.GetActiveUIDocument().Start(CommandId.Pick);
        return false;
    }

    private bool IsValidSegment(IProfilePoint node) => segmentManager.IsValidSegment(node);
}

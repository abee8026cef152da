/*
 * Runs an interactive point-editing session on topography. Execute stores the active document and
 * element ids, puts the active UI document into the SelectReference command with Running status,
 * then loops: each pass dispatches whatever command that state holds, until a status check or a
 * handler ends the loop. Handlers that return false keep the loop going, and most of them switch
 * the command back to SelectReference when done. Each change to the document runs in its own Revit
 * transaction, and the options holder is reset after each commit. When the loop ends, pending
 * points are applied and references cleared, unless matching is per surface or the host was
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PointEditCommand : IPairValidator
{
    private readonly IViewController         viewController;
    private readonly IToolContext            toolContext;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly IProfileBuilder         profileBuilder;
    private readonly IEditFilter             editFilter;
    private readonly ISettingsStore          settingsStore;
    private readonly IProfileEditor          profileEditor;
    private readonly ISegmentManager         segmentManager;
    private readonly ICurveIndex             curveIndex;
    private readonly IAppHost                appHost;
    private readonly IOptionsHolder          optionsHolder;
    /// <summary>
    /// Set on each run by Prepare from the active UI document; every transaction below is opened on
    /// document.
    /// </summary>
    private          UIDocument              uiDocument;
    private          Document                document;
    private          IList<ElementId>        elementIds;

    public PointEditCommand(IViewController _viewController, IToolContext _toolContext,
        ISelectionFilterFactory _selectionFilterFactory, IProfileBuilder _profileBuilder, IEditFilter _editFilter,
        ISettingsStore _settingsStore, IProfileEditor _profileEditor, ISegmentManager _segmentManager,
        ICurveIndex _curveIndex, IAppHost _appHost, IOptionsHolder _optionsHolder)
    {
        viewController         = _viewController;
        toolContext            = _toolContext;
        selectionFilterFactory = _selectionFilterFactory;
        profileBuilder         = _profileBuilder;
        editFilter             = _editFilter;
        settingsStore          = _settingsStore;
        profileEditor          = _profileEditor;
        segmentManager         = _segmentManager;
        curveIndex             = _curveIndex;
        appHost                = _appHost;
        optionsHolder          = _optionsHolder;
    }

    /// <summary>
    /// Run ends by returning (false, false), so the tuple carries nothing from the individual
    /// handlers.
    /// </summary>
    public (bool, bool) Execute(UIApplication _uiApplication, IList<ElementId> _elementIds)
    {
        Prepare(_uiApplication, _elementIds);

        return Run();
    }

    private void Prepare(UIApplication _uiApplication, IList<ElementId> _elementIds)
    {
        uiDocument = _uiApplication.ActiveUIDocument;
        document   = _uiApplication.ActiveUIDocument.Document;
        // The first pass of the loop dispatches on this state, so every session starts by
        // selecting a reference.
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.SelectReference);
        ServiceContainer.GetActiveUIDocument().ApplyState(ToolStatus.Running);
        elementIds = _elementIds;
    }

    private (bool, bool) Run()
    {
        // ProcessCommand returns true to stop; a handler returning false sends control back here
        // to read and dispatch the next command.
        while (!ProcessCommand())
        {
        }

        // Leftover references become points only in the shared match mode and only when the host
        // did not cancel; otherwise they are left as they are.
        if (!toolContext.GetMatchMode().Equals(ReferenceMatchMode.MatchReferenceSurfaceIndividualy) && !IsHostCancelled())
        {
            ApplyPendingPoints();
            ClearReferences();
        }

        return (false, false);
    }

    private bool IsHostCancelled()
    {
        return appHost.IsCancelled();
    }

    private void ApplyPendingPoints()
    {
        // There is nothing to apply when no command is set, no reference has been added, or point
        // editing is switched off in the edit filter.
        if (ServiceContainer.GetActiveUIDocument().GetCommand().Equals(CommandId.None))
        {
            return;
        }

        if (!profileBuilder.HasReferences())
        {
            return;
        }

        if (!editFilter.IsEnabled(global::Controls.SelectedElementKind.Point))
        {
            return;
        }

        // ApplyPoints ends by applying SelectReference, so the command read here is saved and
        // applied again afterwards.
        CommandId command = ServiceContainer.GetActiveUIDocument().GetCommand();
        ApplyPoints();
        ServiceContainer.GetActiveUIDocument().ApplyState(command);
    }

    private void ClearReferences()
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193610969));
            profileBuilder.ClearReferences();
            // AddReference keeps the stored count equal to the builder's reference count, so
            // emptying the references sets the count to zero.
            settingsStore.SetCount(0);
            transaction.Commit();
            optionsHolder.ResetOptions();
        }
    }

    private bool ProcessCommand()
    {
        // The loop ends on Cancelled status, on a stopped tool, or on a command with no handler,
        // which includes None.
        if (ServiceContainer.GetActiveUIDocument().GetStatus().Equals(ToolStatus.Cancelled))
        {
            return true;
        }

        if (!ServiceContainer.GetActiveUIDocument().IsRunning())
        {
            return true;
        }

        switch (ServiceContainer.GetActiveUIDocument().GetCommand())
        {
            case CommandId.SelectReference:
                return SelectReference();
            case CommandId.ApplyPoints:
                return ApplyPoints();
            case CommandId.NextView:
                return ShowNextView();
            case CommandId.PreviousView:
                return ShowPreviousView();
            case CommandId.ApplyOffset:
                return ApplyOffset();
            default:
                return true;
        }
    }

    private bool ApplyOffset()
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193610958));
            // The value from the settings store is written onto the currently selected profile
            // item, and then the command returns to reference selection.
            double value = settingsStore.GetDouble();
            profileBuilder.UpdateSelectedValue(value);
            transaction.Commit();
            optionsHolder.ResetOptions();
        }

        toolContext.ApplyState(CommandId.SelectReference);

        return false;
    }

    private bool ApplyPoints()
    {
        // The points are read before ClearReferences, because that call empties the profile
        // builder they come from.
        IList<IProfilePoint> points = GetPoints(true);
        ClearReferences();
        MergePoints(points);
        // The curve index is rebuilt only after merging, so it reflects the edited points before
        // the view is shown again.
        RebuildCurveIndex();
        viewController.ShowView();
        toolContext.ApplyState(CommandId.SelectReference);

        return false;
    }

    private void RebuildCurveIndex()
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193621079));
            curveIndex.Rebuild();
            transaction.Commit();
            optionsHolder.ResetOptions();
        }
    }

    /// <summary>
    /// When _inTransaction is false, no transaction is started here and the caller's own open
    /// transaction must cover GetSelectedItems; the unstarted Transaction is only disposed. The
    /// same flag is also passed to the builder.
    /// </summary>
    public IList<IProfilePoint> GetPoints(bool _inTransaction)
    {
        using (Transaction transaction = new Transaction(document))
        {
            if (_inTransaction)
            {
                transaction.Start(StringResolver.Lookup2(-1193611006));
            }

            IList<IProfilePoint> points = profileBuilder.GetSelectedItems(_inTransaction);

            if (_inTransaction)
            {
                transaction.Commit();
                optionsHolder.ResetOptions();
            }

            return points;
        }
    }

    private void MergePoints(IList<IProfilePoint> _points)
    {
        // Replace clears the surface and segments before removing points, while Combine keeps the
        // current state and applies only points that form valid segments. Any other mode throws
        // ArgumentOutOfRangeException.
        switch (settingsStore.GetMergeMode())
        {
            case UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType.Replace:
                ReplacePoints(_points);
                return;
            case UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType.Combine:
                CombinePoints(_points);
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ReplacePoints(IList<IProfilePoint> _points)
    {
        // The surface is reset and the segments cleared before the points are applied, so no
        // earlier state mixes with the new points.
        ResetSurface();
        ClearSegments();
        ApplyPointRemoval(_points);
    }

    private void ApplyPointRemoval(IList<IProfilePoint> _points)
    {
        profileEditor.HandlePointRemoval(_points);
    }

    private void ClearSegments()
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193610772));
            segmentManager.ClearSegments();
            transaction.Commit();
            optionsHolder.ResetOptions();
        }
    }

    private void ResetSurface()
    {
        profileEditor.ResetSurface();
    }

    private void CombinePoints(IList<IProfilePoint> _points)
    {
        IList<IProfilePoint> validPoints = FilterValidPoints(_points);
        profileEditor.HandlePointRemoval(validPoints);
    }

    private IList<IProfilePoint> FilterValidPoints(IList<IProfilePoint> _points)
    {
        // The filter keeps the input order; when no point is valid, an empty list is still passed
        // on to HandlePointRemoval.
        return _points.Where(segmentManager.IsValidSegment).ToList();
    }

    private void AddReference(Reference _reference)
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193610759));
            // The new reference takes the current value from the settings store. The stored count
            // is updated to the builder's count inside the same transaction, so adding a third
            // reference sets it to 3.
            double value = settingsStore.GetDouble();
            profileBuilder.AddReference(_reference, value);
            int count = profileBuilder.GetReferenceCount();
            settingsStore.SetCount(count);
            transaction.Commit();
            optionsHolder.ResetOptions();
        }
    }

    private bool ShowPreviousView()
    {
        // References are cleared before the view changes, so selection restarts empty in the new
        // view.
        ClearReferences();
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.SelectReference);
        viewController.ShowPreviousView();

        return false;
    }

    private bool ShowNextView()
    {
        ClearReferences();
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.SelectReference);
        viewController.ShowNextView();

        return false;
    }
}

/*
 * Turns the curve elements held by a direct-shape manager into chains of segments, draws their
 * trajectory curves in overlays, and puts a pickable marker at each segment origin so a point can
 * be dragged or clicked to edit its curve settings. Selection-provider events lead to
 * RebuildCurves, which rebuilds the chains, previews and markers and pushes an undo snapshot. A
 * marker pick starts a points picker and a one-shot timer; pointer moves redraw a guide preview,
 * and OnDragFinished writes lines back into the model and then either opens the settings panel (a
 * short click) or records an undo step (a drag). Undo navigation restores a cloned snapshot
 * through SwitchToGroup, which recreates the elements and markers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using WizardPickObjects.MultiPickObject;
using Color = System.Windows.Media.Color;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The constructor publishes the object through the static Instance field, InitializeSession then
/// hooks events, and Shutdown clears Instance again.
/// </summary>
internal sealed class AlignmentToolsController {
    private Document document;
    private UIDocument uiDocument;
    private CurveDrawerSelectionProvider selectionProvider;
    private IDirectShapeManager directShapeManager;
    private AlignmentPanelViewModel alignmentToolsView;
    private Plane workPlane;
    /// <summary>
    /// Static, so it is shared by every instance; it is non-null only between OnMarkerPicked and
    /// OnDragFinished.
    /// </summary>
    private static SequencePointsPicker pointsPicker;
    private CurveOverlay curvePreview;
    private CurveOverlay guidePreview;
    /// <summary>
    /// Holds CurveListSummary snapshots of the chains, pushed after each rebuild and each finished
    /// drag and read back by index during navigation.
    /// </summary>
    private UndoHistory undoHistory;
    public static AlignmentToolsController Instance;
    private CurveDrawingState selectedCurve;
    private CurveChain selectedChain;
    /// <summary>
    /// The stopwatch and the timer together tell a click from a drag: the timer fires once after
    /// dragDelay and turns on isDragging, and the stopwatch measures how long the press lasted.
    /// </summary>
    private Stopwatch dragStopwatch;
    private Timer dragTimer;
    private List<CurveChain> chains = new List<CurveChain>();
    /// <summary>
    /// Taken from the first marker created and handed to the points picker; it is set only while
    /// still IntPtr.Zero.
    /// </summary>
    private IntPtr windowHandle = IntPtr.Zero;
    /// <summary>
    /// Largest Flat(0) distance between a picked point and the nearest segment origin that still
    /// starts a drag.
    /// </summary>
    private double pickTolerance = 0.001;
    /// <summary>
    /// While this holds any element, RebuildCurves clears the curve preview and stops early.
    /// </summary>
    private IList<EnvCurveElement> selectedElements = new List<EnvCurveElement>();
    /// <summary>
    /// Pending drafts whose settings go to the segment with the same origin at the next rebuild;
    /// that rebuild then empties the list.
    /// </summary>
    private List<CurveDraftState> controlPoints = new List<CurveDraftState>();
    public Plugin CurrentPlugin = Plugin.AlignmentTools;
    /// <summary>
    /// In milliseconds: a press released before 200 ms, with the timer not yet fired, counts as a
    /// click.
    /// </summary>
    private double dragDelay = 200;
    private bool timerElapsed = false;
    private bool isDragging = false;
    /// <summary>
    /// Guards timerElapsed and isDragging, because System.Timers.Timer raises Elapsed on a
    /// thread-pool thread while the picker callbacks run elsewhere.
    /// </summary>
    private readonly object syncRoot = new object();
    /// <summary>
    /// True while ShowCurveSettings pushes values into the view model, so OnCurveSettingsChanged
    /// does not treat those writes as user edits.
    /// </summary>
    private bool suppressSettingsChanged = false;
    /// <summary>
    /// The document comes from the view model returned by the status reporter, and the curve
    /// creator comes from the provider.
    /// </summary>
    public AlignmentToolsController(Plugin plugin, CurveDrawerSelectionProvider provider) {
        CurrentPlugin = plugin;
        selectionProvider = provider;
        directShapeManager = selectionProvider?.GetCurveCreator();
        alignmentToolsView = (AlignmentPanelViewModel) provider?.GetStatusReporter()?.Configure((Document) null, Plugin.Ultimate);
        document = alignmentToolsView?.AlignmentToolsViewModel?.Document;
        uiDocument = new UIDocument(document);
        undoHistory = new UndoHistory();
        bool isAlignmentTools = CurrentPlugin.Equals(Plugin.AlignmentTools);
        // Overlays exist only for the AlignmentTools plugin; for other plugins both stay null and
        // every later ?. call on them does nothing.
        if (isAlignmentTools) {
            curvePreview = new CurveOverlay(uiDocument.Application);
            // Opaque blue for the chain trajectories.
            curvePreview?.SetColor(new Color() {
                A = 255,
                R = 0,
                G = 0,
                B = 255
            });
            guidePreview = new CurveOverlay(uiDocument.Application);
            // Opaque magenta for the guide lines and the draft curves.
            guidePreview?.SetColor(new Color() {
                A = 255,
                R = 255,
                G = 0,
                B = 255
            });
        }
        Instance = this;
    }
    public void SetWorkPlane(Plane plane) {
        // The origin Z of this plane is the height onto which OnPointerMoved projects screen
        // points; it counts as 0 while no plane is set.
        workPlane = plane;
    }
    public void InitializeSession() {
        // The ?? true makes a missing view model return here as well, just like a different
        // plugin.
        if (!alignmentToolsView?.Plugin.Equals(Plugin.AlignmentTools) ?? true)
            return;
        SubscribeEvents();
        curvePreview?.Activate();
        guidePreview?.Activate();
        // An empty first snapshot lets undo navigation step back to a state with no chains.
        if (selectionProvider?.Options?.AddSequencesManagerInitialState ?? false) {
            undoHistory?.Push(new CurveListSummary(new List<CurveChain>()));
        }
        // Settings are cloned so that edits made on a segment later do not write back into the
        // provider's stored control points.
        foreach (ControlPointData item in selectionProvider?.AlignmentControlPoints) {
            var controlPointData = new CurveDraftState() {
                basePoint = item.Position,
                settings = item.CurveSettings?.Clone() ?? new CurveSettings()
            };
            controlPoints?.Add(controlPointData);
        }
    }
    public void Shutdown() {
        // Instance is cleared before any teardown step runs.
        Instance = null;
        DeactivateMarkers();
        UnsubscribeEvents();
        // Each overlay gets its own try, so a failure in one still lets the other be deactivated.
        try {
            if (curvePreview?.IsActive ?? false)
                curvePreview?.Deactivate();
        } catch {
        }

        try {
            if (guidePreview?.IsActive ?? false)
                guidePreview?.Deactivate();
        } catch {
        }
    }

    private void SubscribeEvents() {
        if (selectionProvider == null)
            return;
        // All four events lead to RebuildCurves; UnsubscribeEvents removes exactly the same
        // handlers.
        selectionProvider.CurveAdded += OnCurveAdded;
        selectionProvider.CurveRemoving += OnCurveRemoving;
        selectionProvider.CurvesChanged += OnCurvesChanged;
        selectionProvider.SelectionChanged += OnSelectionChanged;
    }

    private void UnsubscribeEvents() {
        if (selectionProvider == null)
            return;
        selectionProvider.CurveAdded -= OnCurveAdded;
        selectionProvider.CurveRemoving -= OnCurveRemoving;
        selectionProvider.CurvesChanged -= OnCurvesChanged;
        selectionProvider.SelectionChanged -= OnSelectionChanged;
    }

    private void OnCurveAdded(IList<EnvCurveElement> curves) {
        // The rebuild runs only when the view model exists and its current curve type is
        // Undefined; otherwise the event is ignored.
        if (!alignmentToolsView?.AlignmentToolsViewModel?.CurrentCurveType.Equals(EnvCurveType.Undefined) ?? true)
            return;
        RebuildCurves(null, null);
    }

    private void OnCurveRemoving(IList<EnvCurveElement> curves) {
        if (!alignmentToolsView?.AlignmentToolsViewModel?.CurrentCurveType.Equals(EnvCurveType.Undefined) ?? true)
            return;
        // The curves being removed are passed on so that RebuildCurves leaves them out of the new
        // chains.
        RebuildCurves(curves, null);
    }

    private void OnCurvesChanged(IList<CurvesChangedArgs> changes) {
        if (!alignmentToolsView?.AlignmentToolsViewModel?.CurrentCurveType.Equals(EnvCurveType.Undefined) ?? true)
            return;
        // The changes let RebuildCurves move the old segment origins onto the new curve endpoints
        // before it carries settings over.
        RebuildCurves(null, changes);
    }

    private void OnSelectionChanged(IList<EnvCurveElement> selection) {
        if (!alignmentToolsView?.AlignmentToolsViewModel?.CurrentCurveType.Equals(EnvCurveType.Undefined) ?? true)
            return;
        // A non-empty selection makes the following rebuild clear the preview instead of drawing
        // chains.
        selectedElements = selection;
        RebuildCurves(null, null);
    }
    /// <summary>
    /// The panel of the plugin may close when no control points wait to be applied.
    /// </summary>
    public bool CanClose(Plugin plugin) {
        // A different plugin gives true at once; the same plugin with one pending draft gives
        // false, and a null list counts as empty.
        return !plugin.Equals(CurrentPlugin) || !(controlPoints?.Any() ?? false);
    }

    public void OnCurveTypeChanged(EnvCurveType curveType) {
        if (!alignmentToolsView.Plugin.Equals(Plugin.AlignmentTools))
            return;
        RebuildCurves(null, null);
    }
    public void ResetCurveSelection(EnvCurveType curveType) {
        if (!alignmentToolsView.Plugin.Equals(Plugin.AlignmentTools))
            return;
        // Clearing isDragging as well makes any pointer move still in flight return without moving
        // a point.
        DeactivateMarkers();
        SetSelectedCurve(null);
        selectedChain = null;
        isDragging = false;
    }
    private void DeactivateMarkers() {
        // Each segment's plane holds the marker that RebuildCurves or SwitchToGroup attached to
        // it, and only the active ones are deactivated.
        foreach (var chain in chains) {
            foreach (var segment in chain.Segments) {
                if (segment?.GetPlane()?.IsActive ?? false)
                    segment.GetPlane()?.Deactivate();
            }
        }
    }
    /// <summary>
    ///     alignment 계산 및 preview.
    /// </summary>
    /// <param name="curveList"></param>
    /// <param name="changedCurves"></param>
    public void RebuildCurves(IList<EnvCurveElement> curveList, IList<CurvesChangedArgs> changedCurves) {
        try {
            try {
                // Old markers and the current selection are dropped first, because new markers are
                // created for the new chains below.
                DeactivateMarkers();
                ClearSelection();
                // With elements selected, the chains stay as they are but their markers are
                // already off and the preview is emptied.
                if (selectedElements.Any()) {
                    curvePreview.Regenerate(new List<Curve>(), null);
                    return;
                }

                var envCurveElements = directShapeManager?.GetAllElements() ??
                                       new List<EnvCurveElement>();

                // Elements are removed by Id, since curves that are being removed can still be
                // returned by GetAllElements.
                if (curveList?.Any() ?? false)
                    envCurveElements = envCurveElements
                        .Where(c => !curveList.Any(d => d.Id.Equals(c.Id)))
                        .ToList();

                // A transaction is started only when the document is not already modifiable, and
                // it is committed only if it was started, so the code works both inside and
                // outside an open transaction.
                Transaction transaction = new Transaction(document);
                if (!document.IsModifiable)
                    transaction.Start(StringCache.Get(1629212153));

                // Empty groups are dropped, so every chain built below has at least one curve.
                var groups = CurveJoiner.EnumerateChains(envCurveElements, null)
                    .Where(c => c.Any())
                    .ToList();
                if (transaction.HasStarted())
                    transaction.Commit();

                // The old segments are captured before chains is replaced, so their settings can
                // be carried over by origin.
                var previousSegments = chains.SelectMany(c => c.Segments).ToList();

                if (changedCurves?.Any() ?? false) {
                    foreach (var changedArgs in changedCurves) {
                        if (changedArgs.OldCurve == null)
                            continue;
                        // Both endpoints of the old curve are checked: any previous segment whose
                        // Flat(0) origin matches endpoint i is moved to endpoint i of the new
                        // curve, so a curve whose end moved keeps its settings.
                        for (int i = 0; i < 2; i++) {
                            var matches = previousSegments.Where(c =>
                                c.GetOrigin().Flat(0)
                                    .IsAlmostEqualTo(changedArgs.OldCurve
                                        .GetEndPoint(i)
                                        .Flat(0)));
                            if (!matches.Any())
                                continue;
                            foreach (var segment in matches)
                                segment.SetOrigin(changedArgs.NewCurve.GetEndPoint(i));
                        }
                    }
                }

                var newChains = new List<CurveChain>();
                foreach (var group in groups) {
                    var chain = new CurveChain(group);
                    foreach (var segment in chain.Segments) {
                        // Settings are chosen in order: a pending draft at the same origin first,
                        // then a previous segment at the same origin, else whatever the new chain
                        // holds. Clones keep chains from sharing settings objects.
                        var draftState = controlPoints.FirstOrDefault(c =>
                            c.basePoint.Flat(0).IsAlmostEqualTo(segment.GetOrigin().Flat(0)));
                        if (draftState != null) {
                            segment.CurveSettings = draftState.settings?.Clone() ?? new CurveSettings();
                        } else {
                            var previous = previousSegments.FirstOrDefault(c =>
                                c.GetOrigin().Flat(0).IsAlmostEqualTo(segment.GetOrigin().Flat(0)));
                            if (previous != null)
                                segment.CurveSettings = previous.CurveSettings?.Clone() ?? new CurveSettings();
                        }
                    }
                    // UpdateAll runs after the settings have been assigned, so the trajectories
                    // reflect them.
                    chain?.UpdateAll();
                    newChains.Add(chain);
                }

                chains = newChains;
                // The drafts are used up by this one rebuild.
                controlPoints = new List<CurveDraftState>();
                RefreshCurvePreview();
                foreach (var chain in chains) {
                    for (int i = 0; i < chain.Segments.Count; i++) {
                        // One marker per segment, attached through SetPlane so that
                        // DeactivateMarkers and the drag code can reach it; a pick on any marker
                        // calls OnMarkerPicked.
                        CurveMarkerTool marker = new CurveMarkerTool(uiDocument.Application);
                        marker.AddModelAdded(OnMarkerPicked);
                        marker.ShowMarkerAt(chain.Segments[i].GetOrigin(), null);
                        marker.Activate();
                        chain.Segments[i].SetPlane(marker);
                        if (windowHandle.Equals(IntPtr.Zero))
                            windowHandle = marker.GetWindowHandle();
                    }
                }

                // The snapshot goes in first, so the navigation state sent to the view already
                // counts it.
                undoHistory?.Push(new CurveListSummary(chains));
                alignmentToolsView?.RaiseCommandExecuted(GetNavigationState());
            } catch (Exception) {
            }
        } finally {
            // Focus goes back to Revit even after the early return or after an exception.
            WindowTools.SetFocusToRevit();
        }
    }

    private void RefreshCurvePreview() {
        // The curve overlay gets the trajectories of all chains, and the guide overlay is emptied.
        var curves = chains.SelectMany(c => c.TrajectoryCurves.Select(t => t.Curve)).ToList();
        curvePreview?.Regenerate(curves, null);
        guidePreview?.Regenerate(new List<Curve>(), null);
    }

    public CurveDrawingState GetSelectedCurve() {
        return selectedCurve;
    }

    public void SetSelectedCurve(CurveDrawingState curve) {
        selectedCurve = curve;
        // The view is told whether the selection is now empty.
        alignmentToolsView?.RaiseModifyRequested(curve == null);
    }

    private void OnMarkerPicked(DrawOptions options, XYZ pickedPoint) {
        // Picks are ignored while a drag timer is still waiting to fire.
        if (dragTimer?.Enabled ?? false)
            return;
        // Takes the segment whose origin is nearest in 3D to the picked point; the check below
        // then needs a Flat(0) distance of at most 0.001, so 0.0005 starts a drag while 0.01 does
        // not.
        SetSelectedCurve(chains.SelectMany(c => c.Segments)
            .OrderBy(c => c.GetOrigin().DistanceTo(pickedPoint))
            .FirstOrDefault());
        if (GetSelectedCurve() == null)
            return;
        if (GetSelectedCurve().GetOrigin().Flat(0).DistanceTo(pickedPoint.Flat(0)) > pickTolerance)
            return;
        selectedChain = FindChain(GetSelectedCurve());
        if (selectedChain == null)
            return;
        // Rectangle selection stays off during the drag and is turned back on at the end of
        // OnDragFinished.
        WizardPickObjectOptions.SwitchToRectangleSelection = false;
        pointsPicker = new SequencePointsPicker();
        pointsPicker?.SetMoveAction(OnPointerMoved);
        pointsPicker?.SetFinishAction(OnDragFinished);
        pointsPicker?.SetWindowHandles(new List<IntPtr>() { windowHandle });
        pointsPicker?.Start(true);
        // The chain's model elements are hidden so that only the previews show while a point
        // moves.
        SetChainElementsVisible(false);
        dragStopwatch = new Stopwatch();
        dragTimer = new Timer(dragDelay);
        // A one-shot timer, so isDragging turns on at most once per press.
        dragTimer.AutoReset = false;
        dragTimer.Elapsed += OnDragTimerElapsed;
        timerElapsed = false;
        isDragging = false;
        dragStopwatch.Start();
        dragTimer.Start();
    }

    private void OnDragTimerElapsed(object sender, ElapsedEventArgs e) {
        lock (syncRoot) {
            // Runs on the timer's thread, hence the lock.
            timerElapsed = true;
            isDragging = true;
        }
    }

    private CurveChain FindChain(CurveDrawingState segment) {
        if (segment == null)
            return null;
        foreach (var chain in chains) {
            // Chains are matched by origin rather than by reference, and the first chain with a
            // segment at that origin wins.
            var match = chain?.Segments?.FirstOrDefault(c =>
                c.GetOrigin().Flat(0).IsAlmostEqualTo(segment.GetOrigin().Flat(0)));
            if (match != null)
                return chain;
        }
        return null;
    }

    private void SetChainElementsVisible(bool visible) {
        // Nothing happens without a valid document and view, or without valid elements that the
        // active view can hide.
        if (!(document?.IsValidObject ?? false) ||
            !(uiDocument?.ActiveGraphicalView?.IsValidObject ?? false))
            return;
        if (!(selectedChain?.Elements?.Any() ?? false))
            return;
        var ids = selectedChain.Elements
            .Where(c => c?.DirectShape?.IsValidObject ?? false)
            .Where(CanBeHidden)
            .Select(c => c.Id)
            .ToList();
        if (!ListHelper.HasItems(ids))
            return;
        Transaction transaction = new Transaction(document);
        if (!document.IsModifiable)
            transaction.Start(StringCache.Get(1629211925));
        if (visible)
            uiDocument?.ActiveGraphicalView?.UnhideElements(ids);
        else
            uiDocument.ActiveGraphicalView?.HideElements(ids);
        // The regenerate and refresh make the hidden or shown elements change on screen at once.
        document?.Regenerate();
        uiDocument?.RefreshActiveView();
        if (transaction.HasStarted())
            transaction.Commit();
    }

    private void OnPointerMoved(Point point) {
        // Moves before the timer has fired are ignored, so a short click never shifts a point.
        if (!isDragging || GetSelectedCurve() == null || selectedChain == null)
            return;
        if (!(uiDocument?.ActiveGraphicalView?.IsValidObject ?? false))
            return;
        UIView view = uiDocument?.GetOpenUIViews().FirstOrDefault(IsActiveView);
        if (!(view?.IsValidObject ?? false))
            return;
        // The screen point is projected to world space at the work-plane origin Z.
        XYZ position = CurveGeometry.ScreenToWorldPoint(document, view, point, workPlane?.Origin.Z ?? 0);
        if (position == null)
            return;
        selectedChain?.UpdateSegment(GetSelectedCurve(), position, true);
        GetSelectedCurve()?.GetPlane()?.ShowMarkerAt(GetSelectedCurve().GetOrigin(), null);
        List<Curve> curves = selectedChain.TrajectoryCurves.Select(c => c.Curve).ToList();
        // Guide lines run from each end of the segment's curve to its origin, but only when at
        // least SplineTolerance long, because Revit will not create bound lines that are too
        // short.
        if (GetSelectedCurve()?.GetCurve() != null) {
            if (GetSelectedCurve().GetCurve().GetEndPoint(0).DistanceTo(GetSelectedCurve().GetOrigin()) >= SplineSettings.SplineTolerance)
                curves.Add(Line.CreateBound(GetSelectedCurve().GetCurve().GetEndPoint(0), GetSelectedCurve().GetOrigin()));
            if (GetSelectedCurve().GetCurve().GetEndPoint(1).DistanceTo(GetSelectedCurve().GetOrigin()) >= SplineSettings.SplineTolerance)
                curves.Add(Line.CreateBound(GetSelectedCurve().GetCurve().GetEndPoint(1), GetSelectedCurve().GetOrigin()));
        }
        guidePreview?.Regenerate(curves, null);
    }

    private void OnDragFinished() {
        lock (syncRoot) {
            // Dragging stops first, so a pointer move arriving late does nothing.
            isDragging = false;
        }
        try {
            if (dragTimer != null) {
                dragTimer.Stop();
                dragTimer.Elapsed -= OnDragTimerElapsed;
                dragTimer.Dispose();
                dragTimer = null;
            }
        } catch {
        }
        // elapsed stays 0 if no stopwatch exists, which lets the click test below decide from
        // timerFired alone.
        double elapsed = 0;
        try {
            if (dragStopwatch != null) {
                dragStopwatch?.Stop();
                elapsed = dragStopwatch?.ElapsedMilliseconds ?? 0L;
                dragStopwatch = null;
            }
        } catch {
        }
        bool timerFired = false;
        lock (syncRoot) {
            timerFired = timerElapsed;
        }
        // The picker is finished and released before the model is written, so no further move
        // reaches the chain.
        if (pointsPicker != null) {
            pointsPicker.Rebind = false;
            pointsPicker.Finish();
            pointsPicker = null;
        }
        // The chain lines are written back in both cases, and the hidden elements are then shown
        // again.
        ApplyChainChanges();
        SetChainElementsVisible(true);
        // Example: a release after 150 ms with the timer not fired opens the settings panel; a
        // release after 350 ms counts as a drag, so the preview is refreshed, the selection
        // cleared and a snapshot pushed.
        if (!timerFired && elapsed < dragDelay) {
            ShowCurveSettings(GetSelectedCurve());
        } else {
            RefreshCurvePreview();
            ClearSelection();
            undoHistory?.Push(new CurveListSummary(chains));
            alignmentToolsView?.RaiseCommandExecuted(GetNavigationState());
        }
        lock (syncRoot) {
            timerElapsed = false;
        }
        WindowTools.SetFocusToRevit();
        WizardPickObjectOptions.SwitchToRectangleSelection = true;
    }

    private List<Line> CreateChainLines(CurveChain chain) {
        if (chain == null)
            return new List<Line>();
        List<Line> lines = new List<Line>();
        // One line per pair of neighbouring origins, skipping pairs closer than SplineTolerance,
        // so n segments give at most n-1 lines.
        for (int i = 0; i < chain.Segments.Count - 1; i++) {
            if (chain.Segments[i].GetOrigin().DistanceTo(chain.Segments[i + 1].GetOrigin()) >= SplineSettings.SplineTolerance)
                lines.Add(Line.CreateBound(chain.Segments[i].GetOrigin(), chain.Segments[i + 1].GetOrigin()));
        }
        return lines;
    }

    private void ApplyChainChanges() {
        if (selectedChain == null)
            return;
        Transaction transaction = new Transaction(document);
        if (!document.IsModifiable)
            transaction.Start(StringCache.Get(1629211955));
        List<Line> lines = CreateChainLines(selectedChain);
        // Only the valid model elements that belong to the selected chain, compared by Id.
        var elements =
            directShapeManager?.GetAllElements()
                .Where(IsInSelectedChain)
                .Where(c => c?.DirectShape?.IsValidObject ?? false)
                .ToList();

        // With equal counts, each element gets the line at the same list position. For example, 4
        // segments with one pair too close give 3 lines, and if 2 elements exist they are all
        // recreated instead.
        if (elements.Count.Equals(lines.Count)) {
            for (int i = 0; i < lines.Count; i++)
                elements[i].SetNewCurve(lines[i]);
        } else {
            // The old Ids are passed to UpdateShape, and the chain's element list is then refilled
            // only with new elements that GetElement can find.
            directShapeManager?.UpdateShape(
                elements.Select(c => c.Id).ToList());
            selectedChain?.Elements?.Clear();
            foreach (var line in lines) {
                var created = directShapeManager?.CreateElement((Curve) line);
                if (!(created?.DirectShape?.IsValidObject ?? false))
                    continue;

                EnvCurveElement item =
                    directShapeManager?.GetElement(created.Id);
                if (item == null)
                    continue;
                selectedChain.Elements.Add(item);
            }
        }

        if (transaction.HasStarted())
            transaction.Commit();
        RefreshCurvePreview();
    }

    private void ShowCurveSettings(CurveDrawingState curve) {
        try {
            // The panel is shown only for a non-null curve.
            alignmentToolsView.AlignmentToolsViewModel.ShowAssociatedCurvePanel = curve != null;
            if (curve == null)
                return;
            // A clone, so edits made in the panel do not reach the segment until
            // OnCurveSettingsChanged copies them back.
            var curveSettings =
                curve?.CurveSettings?.Clone() ?? new CurveSettings();
            suppressSettingsChanged = true;
            alignmentToolsView.AlignmentToolsViewModel.CurrentCurveSettings = curveSettings;
            alignmentToolsView.AlignmentToolsViewModel.ArcRadius = curveSettings
                .InscribedCreationOptions?.Radius ?? 0;
            alignmentToolsView.AlignmentToolsViewModel.IsEnabledRadius = true;
            alignmentToolsView.AlignmentToolsViewModel.IsEnabled = true;
            // The callback is hooked last, after every value has been set.
            alignmentToolsView.AlignmentToolsViewModel.CurveSettingsChanged = OnCurveSettingsChanged;
        } catch {
            // ignored
        } finally {
            // The flag is reset even when setting the values fails.
            suppressSettingsChanged = false;
        }
    }

    public void OnCurveSettingsChanged() {
        // Nothing happens while values are being loaded, while no callback is hooked
        // (ClearSelection unhooks it), or when nothing is selected.
        if (suppressSettingsChanged)
            return;
        if (alignmentToolsView?.AlignmentToolsViewModel?.CurveSettingsChanged ==
            null) return;

        if (GetSelectedCurve() == null)
            return;
        CurveSettings curveSettings =
            alignmentToolsView?.AlignmentToolsViewModel
                ?.CurrentCurveSettings?.Clone() ??
            new CurveSettings();
        // Settings equal to the current ones cause no rebuild.
        if (curveSettings.Equals(GetSelectedCurve().CurveSettings))
            return;
        GetSelectedCurve().CurveSettings = curveSettings;
        var chain = FindChain(GetSelectedCurve());
        if (chain == null)
            return;
        // The segment is recomputed at its current origin with the new settings, and then the
        // whole set of chains is rebuilt.
        chain.UpdateSegment(GetSelectedCurve(), GetSelectedCurve().GetOrigin(), true);
        RebuildCurves(null, null);
        ClearSelection();
    }

    private void ClearSelection() {
        if (alignmentToolsView?.AlignmentToolsViewModel != null) {
            // Unhooking the callback stops later panel edits from reaching a segment that is no
            // longer selected.
            alignmentToolsView.AlignmentToolsViewModel.ShowAssociatedCurvePanel = false;
            alignmentToolsView.AlignmentToolsViewModel.CurveSettingsChanged = null;
        }
        SetSelectedCurve(null);
        selectedChain = null;
    }

    public void AddControlPoints(EnvCurveType curveType, IList<CurveDraftState> draftStates) {
        if (draftStates == null)
            return;
        // The drafts wait until the next rebuild; until then the guide overlay shows all their
        // non-null curves.
        controlPoints?.AddRange(draftStates);
        List<Curve> curves = controlPoints.SelectMany(c => c.curves).ToList();
        curves = curves.Where(c => c != null).ToList();
        guidePreview?.Regenerate(curves, null);
    }

    public void ClearControlPoints() {
        if (selectionProvider == null)
            return;
        // Only the provider's stored control points are reset; the local pending list is left as
        // it is.
        selectionProvider.AlignmentControlPoints = new List<ControlPointData>();
    }

    public void ClearAllPreviews() {
        curvePreview?.Regenerate(new List<Curve>(), null);
        guidePreview?.Regenerate(new List<Curve>(), null);
        DeactivateMarkers();
    }

    private bool IsChainValid(CurveChain chain) {
        // A null chain counts as valid, and so does one whose Segments is null, because the lifted
        // comparison then yields false; a chain with one segment is invalid.
        bool tooShort = chain != null && chain.Segments?.Count < 2;
        return !tooShort;
    }

    private void ShowWarning() {
        // A warning dialog whose only button is Cancel, with its title and text taken from
        // StringCache.
        TaskDialog dialog = new TaskDialog(StringCache.Get(1629211976)) {
            TitleAutoPrefix = false,
            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
            CommonButtons = TaskDialogCommonButtons.Cancel,
            MainInstruction = StringCache.Get(1629212005)
        };

        dialog.Show();
    }

    public ValueTuple<bool, bool> NavigatePrevious() {
        if (undoHistory == null)
            return new ValueTuple<bool, bool>(false, false);

        // Steps one entry back and returns the new (can go back, can go forward) pair.
        SwitchToGroup(undoHistory.currentIndex - 1);
        return GetNavigationState();
    }

    public ValueTuple<bool, bool> NavigateNext() {
        if (undoHistory == null)
            return new ValueTuple<bool, bool>(false, false);

        // Steps one entry forward and returns the new (can go back, can go forward) pair.
        SwitchToGroup(undoHistory.currentIndex + 1);
        return GetNavigationState();
    }

    private ValueTuple<bool, bool> GetNavigationState() {
        if (undoHistory == null)
            return new ValueTuple<bool, bool>(false, false);

        // With fewer than two snapshots, both directions are off.
        if (undoHistory.entries.Count < 2)
            return new ValueTuple<bool, bool>(false, false);

        // Example: with 3 entries, index 1 gives (true, true) and index 2 gives (true, false).
        var pre = undoHistory.currentIndex > 0;
        var post = undoHistory.currentIndex < undoHistory.entries.Count - 1;

        return new ValueTuple<bool, bool>(pre, post);
    }

    public void SwitchToGroup(int index) {
        if (undoHistory == null)
            return;
        var summary = undoHistory?.Seek(index);
        // When Seek gives null, the current state is left unchanged.
        if (summary == null)
            return;

        // Pending drafts and every preview are dropped before the snapshot is applied.
        controlPoints = new List<CurveDraftState>();
        ClearAllPreviews();

        // Snapshot chains are cloned so that later edits do not alter the stored history.
        chains = summary.items.Select(c => c.Clone()).ToList();
        var lineList = directShapeManager?.GetAllElements()
            .Where(c => c?.DirectShape != null)
            .ToList();

        Transaction transaction = new Transaction(document);
        if (!document.IsModifiable)
            transaction.Start(StringCache.Get(1629211792));
        // Every element with a DirectShape is passed to UpdateShape, and each chain then gets new
        // elements built from its own lines.
        directShapeManager?.UpdateShape(lineList
            .Select(c => c.Id)
            .ToList());

        List<Line> lines;
        foreach (var chain in chains) {
            lines = CreateChainLines(chain);
            foreach (var line in lines) {
                var element = directShapeManager?.CreateElement((Curve) line);
                if (!(element?.DirectShape?.IsValidObject ?? false))
                    continue;

                chain?.Elements?.Add(element);
            }
            chain?.UpdateAll();
        }

        document?.Regenerate();
        uiDocument?.RefreshActiveView();
        if (transaction.HasStarted())
            transaction.Commit();

        RefreshCurvePreview();
        DeactivateMarkers();
        // Markers are rebuilt in the same way as in RebuildCurves; no snapshot is pushed here, so
        // navigating leaves the history as it is.
        foreach (CurveChain chain in chains) {
            for (int i = 0; i < chain.Segments.Count; i++) {
                CurveMarkerTool marker = new CurveMarkerTool(uiDocument.Application);
                marker.AddModelAdded(OnMarkerPicked);
                marker.ShowMarkerAt(chain.Segments[i].GetOrigin(), null);
                marker.Activate();
                chain.Segments[i].SetPlane(marker);
                if (windowHandle.Equals(IntPtr.Zero))
                    windowHandle = marker.GetWindowHandle();
            }
        }
    }

    private bool CanBeHidden(EnvCurveElement element) {
        // Asks the active view whether it can hide the element's DirectShape.
        return element.DirectShape.CanBeHidden(uiDocument.ActiveGraphicalView);
    }

    private bool IsActiveView(UIView view) {
        // The open view whose ViewId matches the active graphical view is the one used for screen
        // projection.
        return view.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
    }

    private bool IsInSelectedChain(EnvCurveElement element) {
        // Compares by Id and needs selectedChain to be non-null, which ApplyChainChanges checks
        // before calling it.
        return selectedChain.Elements.Any(c => c.Id.Equals(element.Id));
    }
}

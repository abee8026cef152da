/*
 * Runs an interactive session for drawing, picking, editing and deleting planting boundary loops,
 * and then turns those loops into host elements. All loop data lives in UndoHistory. Each edit
 * maps the current entry's loops into a new list, changes that list, and records it as a new
 * entry. RebuildScene then deletes and redraws every preview element from the current entry, and
 * ShowMarkers redraws the endpoint markers for the selected loop. The static lists and maps tie
 * preview element ids back to loops, edges and markers, and are shared by all instances. Modes
 * hand control back to the caller through AppConfig phases and posted cancels.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using SoftscapeArea.View.ViewModels;

internal sealed partial class RequestController
{
    private readonly UIApplication uiApplication;
    /// <summary>
    /// Set by BindViewModel. Most public methods use it without a null check, so BindViewModel must
    /// run before them.
    /// </summary>
    private SoftscapeWindowController windowController;
    /// <summary>
    /// Running counter passed to every new LoopNode and incremented after each one. DrawRegionLoop,
    /// PickBoundaryLoop, AddLoop and LoadFromExtensibleStorage all share it, so the value keeps
    /// rising across the whole session.
    /// </summary>
    private int loopCounter;
    /// <summary>
    /// Becomes Dragging once ApplyEditLoop picks one of the selected loop's edge or marker
    /// elements. While it is Dragging, a cancel restarts the edit loop instead of leaving it.
    /// </summary>
    private PickState2 pickState;
    /// <summary>
    /// Point where the drag began, with Z forced to 0.
    /// </summary>
    private XYZ pickPoint;
    /// <summary>
    /// Latest cursor position reported through OnCursorMoved during a drag. CommitSelectedNode
    /// falls back to dragOrigin when this is still null.
    /// </summary>
    private XYZ currentPoint;
    /// <summary>
    /// Reference point for the drag offset: CommitSelectedNode computes currentPoint minus
    /// dragOrigin.
    /// </summary>
    private XYZ dragOrigin;
    /// <summary>
    /// Loop being edited. Each new undo entry holds different LoopNode objects, so after every
    /// RecordEntry, undo or redo this is looked up again by its token.
    /// </summary>
    private LoopNode selectedLoop;
    /// <summary>
    /// Raised while HandleUndoTo and HandleRedoTo push a snapshot into the view model. This keeps
    /// OnViewModelPropertyChanged from treating the resulting property changes as a user edit and
    /// recording another entry.
    /// </summary>
    private bool isBusy;
    /// <summary>
    /// Set when a tracked property changes during region drawing or boundary picking. The cancel
    /// posted at the same time then restarts the draw or pick loop instead of ending it, and the
    /// loop clears the flag.
    /// </summary>
    private bool restartRequested;
    private ElementId pickedElementId = ElementId.InvalidElementId;

    /// <summary>
    /// Region preview elements. RebuildScene deletes and clears them, and PickElementInteractively
    /// uses them as its pick filter. The list is static, so it outlives a single controller, and
    /// the constructor clears it.
    /// </summary>
    private static List<ElementId> loopElementIds = new List<ElementId>();
    /// <summary>
    /// Edge preview elements. They are passed to the region drawing provider, and
    /// RunIntersectionEditor reads their curves for snap points.
    /// </summary>
    private static List<ElementId> edgeElementIds = new List<ElementId>();
    /// <summary>
    /// DirectShape point markers created by ShowMarkers and deleted by ClearMarkers.
    /// </summary>
    private static List<ElementId> markerElementIds = new List<ElementId>();
    /// <summary>
    /// Source elements of deleted loops, collected by CollectPendingDeletes.
    /// CreateGroupsFromSelection deletes them unless they were reused as hosts.
    /// </summary>
    private static List<ElementId> pendingDeleteIds = new List<ElementId>();
    /// <summary>
    /// Maps each marker element to its position and the SketchKeys (loop token, curve index, end)
    /// of every curve end that meets there.
    /// </summary>
    private static Dictionary<ElementId, ConnectorData> markersByElement = new Dictionary<ElementId, ConnectorData>();
    /// <summary>
    /// Maps each edge preview element to its PickResult, which holds the loop identifier, the curve
    /// index and the boundary curve.
    /// </summary>
    private static Dictionary<ElementId, PickResult> edgesByElement = new Dictionary<ElementId, PickResult>();
    /// <summary>
    /// Edge element to loop token. ApplyEditLoop uses it to switch the selection when another
    /// loop's edge is picked.
    /// </summary>
    private static Dictionary<ElementId, Guid> edgeLoopIds = new Dictionary<ElementId, Guid>();
    /// <summary>
    /// Region element to loop token, filled by the matching pass in RebuildScene. The first node
    /// that matches a region keeps it.
    /// </summary>
    private static Dictionary<ElementId, Guid> regionLoopIds = new Dictionary<ElementId, Guid>();
    /// <summary>
    /// Loop token to the region elements drawn for it. ApplyEditLoop hides these while the loop is
    /// edited.
    /// </summary>
    private static Dictionary<Guid, List<ElementId>> loopElementMap = new Dictionary<Guid, List<ElementId>>();

    /// <summary>
    /// Each mode raises a Started event on entry. Where a Finished counterpart exists, it is also
    /// raised before an exception is rethrown, so listeners see every mode end.
    /// </summary>
    public event Action DrawStarted;
    public event Action DrawFinished;
    public event Action EditStarted;
    public event Action PickStarted;
    public event Action PlantingStarted;
    public event Action PlantingFinished;
    public event Action IntersectionEditStarted;
    public event Action IntersectionEditFinished;
    public event Action BoundaryPickStarted;
    public event Action BoundaryPickFinished;

    /// <summary>
    /// Clears the undo history and three of the static id lists. The static maps are left as they
    /// are, and the next RebuildScene or ClearMarkers empties them.
    /// </summary>
    public RequestController(UIApplication uiApp)
    {
        uiApplication = uiApp;
        pendingDeleteIds.Clear();
        loopElementIds.Clear();
        edgeElementIds.Clear();
        UndoHistory.Clear();
    }

    /// <summary>
    /// Binds the window controller and listens for view model changes. With no view model nothing
    /// is subscribed, and settings changes then never reach loops.
    /// </summary>
    internal void BindViewModel(SoftscapeWindowController controller)
    {
        windowController = controller;
        SoftscapeViewModel viewModel = windowController.GetViewModel();
        if (viewModel != null)
        {
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    /// <summary>
    /// Outside loop editing (phase not EditLoop, no selection, or an undo/redo snapshot in
    /// progress), a change to one of three tracked properties during region drawing or boundary
    /// picking only sets restartRequested and posts a cancel. That cancel ends the pending pick so
    /// the next round uses the new settings. During editing, the same three properties are written
    /// into the selected loop and recorded as a new undo entry. Any other property returns without
    /// change.
    /// </summary>
    internal void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Carries the property name and the view model into ApplyToLoop.
        ViewModelContext context = new ViewModelContext();
        context.owner = this;
        if (AppConfig.GetCurrentPhase() != CommandId.EditLoop || selectedLoop == null || isBusy)
        {
            if (AppConfig.GetCurrentPhase() == CommandId.DrawRegion || AppConfig.GetCurrentPhase() == CommandId.PickBoundary)
            {
                if (args.PropertyName == ResourceStrings.Get(-1037883699) ||
                    args.PropertyName == ResourceStrings.Get(-1037883793) ||
                    args.PropertyName == ResourceStrings.Get(-1037883829))
                {
                    restartRequested = true;
                    // The main window is focused before the cancel is posted, so the cancel
                    // reaches the pick that is running there.
                    NativeMethods.FocusMainWindow();
                    NativeMethods.PostCancel();
                }
            }
            return;
        }
        context.viewModel = sender as SoftscapeViewModel;

        if (context.viewModel == null) return;

        context.propertyName = args.PropertyName;
        bool refreshMarkers = false;
        // Only the three tracked property names go past this point. Every other change returns
        // without recording an entry.
        if (context.propertyName == ResourceStrings.Get(-1037883699) ||
            context.propertyName == ResourceStrings.Get(-1037883793) ||
            context.propertyName == ResourceStrings.Get(-1037883829))
        {
            if (context.propertyName != ResourceStrings.Get(-1037883843) || context.propertyName != ResourceStrings.Get(-1037883857))
            {
                refreshMarkers = true;
            }
        }
        else
        {
            return;
        }

        // No undo entry yet means there is no loop to change.
        LoopGroup current = UndoHistory.CurrentEntry();
        if (current == null) return;

        // Maps the current entry's loops into a new list and finds the selected loop in it by
        // token. ApplyToLoop changes that loop, and the whole list becomes the next undo entry.
        List<LoopNode> geometryList = current.GetLoops().Select(CachedDelegates.Instance.SelectForPropertyChange).ToList();
        LoopNode selectedGeometry = FindLoop(geometryList, selectedLoop.GetToken());
        if (selectedGeometry == null) return;

        context.ApplyToLoop(selectedGeometry);
        UndoHistory.RecordEntry(geometryList, Localizer.Translate(ResourceStrings.Get(-1037883881)));

        // The newly recorded entry may hold different objects, so the selection is looked up again
        // by token before the markers are redrawn.
        selectedLoop = FindLoop(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());

        if (refreshMarkers)
        {
            RebuildScene();
            ShowMarkers(selectedLoop);
        }
    }

    /// <summary>
    /// Lets the user pick a region preview to start editing. On a hit, the region's token is looked
    /// up in regionLoopIds, the matching loop's settings are loaded into the view model, markers
    /// are drawn, the phase is set to EditLoop and a cancel is posted before the loop ends. A pick
    /// that matches no loop simply asks again.
    /// </summary>
    public void PickElementInteractively()
    {
        windowController.ShowView();
        UIDocument document = uiApplication.ActiveUIDocument;
        PickStarted?.Invoke();
        while (AppConfig.GetActiveProfile() != ExecutionMode.Exiting)
        {
            selectedLoop = null;
            ClearMarkers();
            try
            {
                // Only the region elements drawn by RebuildScene can be picked.
                ElementIdSelectionFilter selectionFilter = new ElementIdSelectionFilter(loopElementIds);
                Reference reference = document.Selection.PickObject(ObjectType.Element, selectionFilter, Localizer.Translate(ResourceStrings.Get(-1037883404)));
                if (reference != null)
                {
                    LoopGroup doc = UndoHistory.CurrentEntry();
                    // Without an undo entry there is nothing to select, so picking starts again.
                    if (doc == null) continue;
                    if (regionLoopIds.TryGetValue(reference.ElementId, out Guid guid))
                    {
                        selectedLoop = PlantingGroupBuilder.FindBoundaryInList(doc.GetLoops(), guid);
                    }
                    if (selectedLoop != null)
                    {
                        windowController.GetViewModel()?.ApplySnapshot(selectedLoop.GetPlane());
                        ShowMarkers(selectedLoop);
                        AppConfig.SetCurrentPhase(CommandId.EditLoop);
                        NativeMethods.PostCancel();
                        break;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A plain cancel, with no pending action, phase None and no exit in progress,
                // restarts the pick. Any other state, such as a queued Apply or Close, leaves the
                // loop so the caller can handle it.
                if (AppConfig.GetPendingAction() == default &&
                    AppConfig.GetCurrentPhase() == CommandId.None &&
                    AppConfig.GetActiveProfile() != ExecutionMode.Exiting)
                {
                    continue;
                }
                break;
            }
        }
        // A Cancel phase rolls back the session's model changes through the undo stack.
        if (AppConfig.GetCurrentPhase() == CommandId.Cancel)
        {
            UndoLastOperations();
        }
    }

    /// <summary>
    /// Searches only top-level loops by token and returns null when none matches. Children are not
    /// visited.
    /// </summary>
    private LoopNode FindLoop(List<LoopNode> batch, Guid id)
    {
        foreach (var item in batch)
        {
            if (item.GetToken() == id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Edit loop for the selected boundary. Each round resets the drag state, hides the region
    /// elements of the selected loop and its related loops, and offers only their edge and marker
    /// elements for picking. Picking one of those starts a drag through DragLoopEdges. Picking
    /// another loop's edge moves the selection there. A cancel ends the mode. Hidden elements are
    /// restored before the first round and again in finally, so no exit leaves previews hidden.
    /// </summary>
    public void ApplyEditLoop()
    {
        UIDocument document = uiApplication.ActiveUIDocument;
        EditStarted?.Invoke();

        ElementOverrideManager elementDeleteTask = new ElementOverrideManager(document.Document);
        using (var transaction = new Transaction(document.Document, ResourceStrings.Get(-1037883433)))
        {
            transaction.Start();
            elementDeleteTask.ClearHiddenElements();
            transaction.Commit();
        }

        try
        {
            while (AppConfig.GetActiveProfile() != ExecutionMode.Exiting)
            {
                pickState = PickState2.Idle;
                pickedElementId = ElementId.InvalidElementId;
                pickPoint = null;
                dragOrigin = null;
                currentPoint = null;

                // Normal ids are hidden for this round; UI ids are both hidden and offered for
                // picking.
                List<ElementId> transactionNormalElements = new List<ElementId>();
                List<ElementId> transactionUIElements = new List<ElementId>();

                if (selectedLoop != null)
                {
                    LoopGroup doc = UndoHistory.CurrentEntry();
                    // For a clip loop, the parent's region is hidden too. The clip sits inside the
                    // parent, so hiding only the clip's own region would leave the parent's filled
                    // region over the edit.
                    if (selectedLoop.IsClip())
                    {
                        List<ElementId> elementIds = GetEdgeAndMarkerIds(selectedLoop.GetToken());
                        transactionNormalElements.AddRange(elementIds);
                        transactionUIElements.AddRange(elementIds);
                        transactionNormalElements.AddRange(GetLoopElementIds(selectedLoop.GetToken()));

                        if (doc != null)
                        {
                            LoopNode match = PlantingGroupBuilder.FindParentBoundary(doc.GetLoops(), selectedLoop);
                            if (match != null)
                            {
                                transactionNormalElements.AddRange(GetLoopElementIds(match.GetToken()));
                            }
                        }
                    }
                    else
                    {
                        List<ElementId> elementIds = GetEdgeAndMarkerIds(selectedLoop.GetToken());
                        transactionNormalElements.AddRange(elementIds);
                        transactionUIElements.AddRange(elementIds);
                        transactionNormalElements.AddRange(GetLoopElementIds(selectedLoop.GetToken()));

                        // For an outer loop, the edges and markers of its clip children become
                        // pickable as well, and their regions are hidden, so openings can be
                        // dragged in the same session.
                        foreach (var boundary in selectedLoop.GetChildren())
                        {
                            if (boundary.IsClip())
                            {
                                transactionNormalElements.AddRange(GetEdgeAndMarkerIds(boundary.GetToken()));
                                transactionUIElements.AddRange(GetEdgeAndMarkerIds(boundary.GetToken()));
                                transactionNormalElements.AddRange(GetLoopElementIds(boundary.GetToken()));
                            }
                        }
                    }
                }

                using (var transaction = new Transaction(document.Document, ResourceStrings.Get(-1037883462)))
                {
                    transaction.Start();
                    // Clearing first means only the current selection's elements are hidden in
                    // this round, even after the selection changes.
                    elementDeleteTask.ClearHiddenElements();
                    elementDeleteTask.HideElements(transactionNormalElements);
                    transaction.Commit();
                }

                try
                {
                    List<ElementId> filteredIds = new List<ElementId>();
                    filteredIds.AddRange(transactionUIElements);

                    var pickFilter = new ElementIdSelectionFilter(filteredIds);
                    Reference pickedRef = document.Selection.PickObject(ObjectType.Element, pickFilter, Localizer.Translate(ResourceStrings.Get(-1037883478)));

                    if (pickedRef != null)
                    {
                        if (transactionUIElements.Contains(pickedRef.ElementId))
                        {
                            pickedElementId = pickedRef.ElementId;
                            // Z is dropped so the drag offset stays in the horizontal plane. For
                            // example, a pick at (5, 2, 3.1) starts the drag at (5, 2, 0).
                            pickPoint = new XYZ(pickedRef.GlobalPoint.X, pickedRef.GlobalPoint.Y, 0d);
                            dragOrigin = pickPoint;
                            currentPoint = pickPoint;
                            pickState = PickState2.Dragging;

                            LoopGroup doc = UndoHistory.CurrentEntry();
                            // Without an undo entry the drag cannot proceed, and the next round
                            // resets the drag state.
                            if (doc == null) continue;

                            var matchedItem = doc.GetLoops().Select(CachedDelegates.Instance.SelectForEdit).ToList();
                            // The mouse hook must be active while DragLoopEdges runs its repeated
                            // picks, and that method removes it again.
                            windowController.RegisterMouseHook();
                            DragLoopEdges(document, matchedItem);
                        }
                        else if (edgeLoopIds.TryGetValue(pickedRef.ElementId, out Guid guid))
                        {
                            LoopGroup doc = UndoHistory.CurrentEntry();
                            if (doc != null)
                            {
                                var newItem = PlantingGroupBuilder.FindBoundaryByGuid(doc.GetLoops(), guid);
                                if (newItem == null)
                                {
                                    newItem = PlantingGroupBuilder.FindBoundaryInList(doc.GetLoops(), guid);
                                }

                                if (newItem != null)
                                {
                                    // Picking an edge of the loop that is already selected changes
                                    // nothing, so markers are not redrawn.
                                    if (selectedLoop != null && selectedLoop.GetToken() == newItem.GetToken())
                                    {
                                        continue;
                                    }

                                    selectedLoop = newItem;
                                    windowController.GetViewModel()?.ApplySnapshot(selectedLoop.GetPlane());
                                    ShowMarkers(selectedLoop);
                                }
                            }
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // A cancel that arrives while pickState is still Dragging restarts the loop,
                    // whose head resets the drag state, instead of leaving edit mode.
                    if (pickState == PickState2.Dragging) continue;

                    // Apply, Close, Undo, Redo and Delete phases are kept so the caller can act on
                    // them. Any other phase drops back to None.
                    if (AppConfig.GetPendingAction() == default && !IsPendingCommand(AppConfig.GetCurrentPhase()))
                    {
                        AppConfig.SetCurrentPhase(CommandId.None);
                    }

                    return;
                }
            }
        }
        finally
        {
            using (var transaction = new Transaction(document.Document, ResourceStrings.Get(-1037883433)))
            {
                transaction.Start();
                elementDeleteTask.ClearHiddenElements();
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// True for the five phases that another handler has to process after edit mode ends.
    /// </summary>
    private bool IsPendingCommand(CommandId mode)
    {
        return mode == CommandId.Apply
            || mode == CommandId.Close
            || mode == CommandId.Undo
            || mode == CommandId.Redo
            || mode == CommandId.Delete;
    }

    /// <summary>
    /// GuidCollector holds a delegate that points to its own CollectGuids method, so that method
    /// can call itself through the delegate while it fills the set, starting at boundary.
    /// </summary>
    private HashSet<Guid> CollectLoopGuids(LoopNode boundary)
    {
        GuidCollector collector = new GuidCollector { guidSet = new HashSet<Guid>(), collectAction = null };
        collector.collectAction = collector.CollectGuids;
        collector.collectAction(boundary);
        return collector.guidSet;
    }

    /// <summary>
    /// Runs one drag of an edge or marker. The edge and marker maps are copied into new
    /// dictionaries, so the edge network works on its own maps while RebuildScene may clear the
    /// static ones. Repeated PickObject calls let CursorSelectionFilter follow the cursor until a
    /// cancel ends the drag. After that the profiles are rebuilt and the result is committed.
    /// </summary>
    private void DragLoopEdges(UIDocument uiDoc, List<LoopNode> flatBoundaries)
    {
        var edgeSnapshot = new Dictionary<ElementId, PickResult>(
            edgesByElement.ToDictionary(CachedDelegates.Instance.EdgeKey, CachedDelegates.Instance.EdgeValue));
        var markerSnapshot = new Dictionary<ElementId, ConnectorData>(
            markersByElement.ToDictionary(CachedDelegates.Instance.MarkerKey, CachedDelegates.Instance.MarkerValue));

        bool alignWithAdjacent = false;

        SoftscapeViewModel viewModel = windowController.GetViewModel();
        if (viewModel != null)
            alignWithAdjacent = viewModel.AlignWithAdjacent;

        var referenceBoundary = PlantingGroupBuilder.FindBoundaryByGuid(flatBoundaries, selectedLoop.GetToken());
        if (referenceBoundary == null)
            return;

        List<LoopNode> boundariesToUse;
        // With AlignWithAdjacent on, every loop is flattened into the network, so edges shared
        // with neighbouring loops move with the drag. Otherwise only the reference loop's tree is
        // used.
        if (alignWithAdjacent)
        {
            boundariesToUse = PlantingGroupBuilder.FlattenBoundaries(flatBoundaries);
        }
        else
        {
            boundariesToUse = PlantingGroupBuilder.FlattenBoundaries(new List<LoopNode> { referenceBoundary });
        }

        var edgeNetwork = new EdgeNetworkBuilder(uiDoc.Document, boundariesToUse, referenceBoundary.GetToken(), edgeSnapshot, markerSnapshot, alignWithAdjacent);
        // The filter reports each cursor position through OnCursorMoved, which stores it in
        // currentPoint for CommitSelectedNode.
        var selectionFilter = new CursorSelectionFilter(edgeNetwork, pickedElementId, pickPoint, new Action<XYZ>(OnCursorMoved));

        // Each PickObject returns after one click; the loop keeps the drag alive. Errors other
        // than a cancel are ignored so that a failed frame does not end the drag.
        while (true)
        {
            try
            {
                uiDoc.Selection.PickObject(ObjectType.Element, selectionFilter, Localizer.Translate(ResourceStrings.Get(-1037883478)));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                break;
            }
            catch (Exception)
            {
            }
        }

        // The hook is removed first, then the network writes the new outlines into the loops, and
        // only after that is the edited list validated and recorded.
        windowController.UnregisterMouseHook();
        edgeNetwork.RebuildProfiles();
        CommitSelectedNode(flatBoundaries, referenceBoundary);
    }

    /// <summary>
    /// Turns a finished drag into an undo entry. The drag state is reset before any check, so every
    /// return leaves the controller idle. A zero offset records nothing. Invalid loops, or a child
    /// that no longer passes either outline check against its parent, discard the edit by
    /// rebuilding from the unchanged current entry, unless the user agrees to detach the child.
    /// Valid results are recorded, redrawn, and leave the phase at EditLoop.
    /// </summary>
    public void CommitSelectedNode(List<LoopNode> e, LoopNode reference)
    {
        // A drag with no cursor movement yields zero. For example, an origin of (2, 3, 0) with no
        // reported point gives an offset of (0, 0, 0), and the method returns with phase None.
        if (currentPoint == null)
        {
            currentPoint = dragOrigin;
        }
        XYZ offset = currentPoint - dragOrigin;
        pickState = PickState2.Idle;
        pickedElementId = ElementId.InvalidElementId;
        pickPoint = null;
        dragOrigin = null;
        currentPoint = null;
        if (offset == null || offset.IsAlmostEqualTo(XYZ.Zero))
        {
            AppConfig.SetCurrentPhase(CommandId.None);
            return;
        }

        // One invalid loop is enough to reject the whole edit.
        bool flag = true;
        foreach (var item in e)
        {
            if (!PlantingGroupBuilder.IsBoundaryValid(item))
            {
                flag = false;
                break;
            }
        }
        if (!flag)
        {
            // The edited list e was never recorded, so rebuilding shows the pre-drag state again.
            // The selection is then looked up in that entry so the markers match it.
            TaskDialog.Show(Localizer.Translate(ResourceStrings.Get(-1037883783)), Localizer.Translate(ResourceStrings.Get(-1037883497)));
            RebuildScene();
            LoopNode geometryItem = PlantingGroupBuilder.FindBoundaryByGuid(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());
            if (geometryItem != null)
            {
                selectedLoop = geometryItem;
                ShowMarkers(selectedLoop);
            }
            AppConfig.SetCurrentPhase(CommandId.EditLoop);
            return;
        }

        // Looks for the first child whose outline passes neither IsSameLoopReversed nor
        // DoLoopsIntersect against its parent's outline.
        LoopNode current = null;
        LoopNode escapedChild = null;
        foreach (var item in e)
        {
            if (item.GetChildren() != null && CollectionChecks.HasItems(item.GetChildren()))
            {
                foreach (var child in item.GetChildren())
                {
                    bool intersectSecond = CurveLoopGeometry.IsSameLoopReversed(child.GetOutline(), item.GetOutline());
                    bool intersectFirst = CurveLoopGeometry.DoLoopsIntersect(item.GetOutline(), child.GetOutline());
                    if (!intersectSecond && !intersectFirst)
                    {
                        current = item;
                        escapedChild = child;
                        break;
                    }
                }
            }
            if (escapedChild != null)
            {
                break;
            }
        }

        if (escapedChild != null)
        {
            if (new TaskDialog(Localizer.Translate(ResourceStrings.Get(-1037883783)))
            {
                MainInstruction = Localizer.Translate(ResourceStrings.Get(-1037883532)),
                CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                DefaultButton = TaskDialogResult.Cancel
            }.Show() == TaskDialogResult.Ok)
            {
                // On Ok, the child is removed from its parent, the parent is flagged through
                // SetIsHole, and the remaining changes are recorded below.
                current.GetChildren().Remove(escapedChild);
                current.SetIsHole(true);
                // If the detached child was the selected loop, the selection and marker reference
                // move to the parent. The parent is looked up by token in the current entry, so
                // its settings can be shown.
                if (selectedLoop != null && selectedLoop.GetToken() == escapedChild.GetToken())
                {
                    reference = current;
                    selectedLoop = PlantingGroupBuilder.FindBoundaryInList(UndoHistory.CurrentEntry().GetLoops(), current.GetToken());
                    if (selectedLoop != null)
                    {
                        windowController.GetViewModel()?.ApplySnapshot(selectedLoop.GetPlane());
                    }
                }
            }
            else
            {
                // On Cancel, the whole drag is discarded. The selection is looked up first by guid
                // and then by list search, and edit mode stays active.
                RebuildScene();
                LoopNode geometryItemFiltered = PlantingGroupBuilder.FindBoundaryByGuid(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());
                if (geometryItemFiltered == null)
                {
                    geometryItemFiltered = PlantingGroupBuilder.FindBoundaryInList(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());
                }
                if (geometryItemFiltered != null)
                {
                    selectedLoop = geometryItemFiltered;
                    ShowMarkers(selectedLoop);
                }
                AppConfig.SetCurrentPhase(CommandId.EditLoop);
                return;
            }
        }

        UndoHistory.CurrentEntry();
        string statusMessage = Localizer.Translate(ResourceStrings.Get(-1037883562));
        // Records the edited list as a new entry and redraws every preview from it.
        UndoHistory.RecordEntry(e, statusMessage);
        RebuildScene();
        UndoHistory.CurrentEntry();
        // Markers are drawn only when the reference loop still passes validation; otherwise any
        // old markers are removed.
        if (reference != null)
        {
            if (PlantingGroupBuilder.IsBoundaryValid(reference))
            {
                ShowMarkers(reference);
            }
            else
            {
                ClearMarkers();
            }
        }
        AppConfig.SetCurrentPhase(CommandId.EditLoop);
    }

    /// <summary>
    /// Lets the user draw regions one after another. Each round creates a fresh journal watcher and
    /// zoom fitter, takes a settings snapshot, and runs the drawing provider. A zoom request zooms
    /// and resumes drawing with the points drawn so far. A finished shape becomes a loop through
    /// AddLoop, and an invalid shape resumes drawing with the same points. Fewer than three points
    /// ends drawing, unless a settings change asked for a restart. Close or Apply also ends it.
    /// </summary>
    public void DrawRegionLoop()
    {
        DrawStarted?.Invoke();
        IList<XYZ> drawnPoints;
        List<XYZ> initialPoints;
        JournalWatcher journalWatcher;
        ViewZoomFitter zoomFitter;
        EnvPlantingSettings selectionTask;
        Document doc = uiApplication.ActiveUIDocument.Document;
        initialPoints = null;

        while (true)
        {
            journalWatcher = new JournalWatcher();
            BoundingBoxCache boxCache = new BoundingBoxCache();
            boxCache.Reset(doc);
            zoomFitter = new ViewZoomFitter(uiApplication.ActiveUIDocument, boxCache);
            try
            {
                journalWatcher.Start(uiApplication);
                journalWatcher.AddZoomHandler(new Action<XYZ, XYZ>(zoomFitter.SetRegion));

                selectionTask = windowController.GetViewModel()?.CaptureSnapshot();
                // With no view model there are no settings to draw with, so drawing ends.
                if (selectionTask == null)
                    break;

                drawnPoints = SoftscapeArea.VelveRa.SelectionRegionProviderNS.SelectionProvider.StartDrawRegion(
                    uiApplication, edgeElementIds, true, initialPoints);
                // Resume points are used for one round only and must be set again each time they
                // are needed.
                initialPoints = null;

                if (AppConfig.GetStage() == WorkStage.ZoomRequested)
                {
                    AppConfig.SetStage(WorkStage.None);
                    zoomFitter.ZoomToRegion();
                    initialPoints = drawnPoints.ToList();
                    continue;
                }

                // Three points are the least that form a closed region. Two points, or a cancelled
                // draw returning null, produce no loop.
                if (drawnPoints == null || drawnPoints.Count < 3)
                {
                    if (restartRequested)
                    {
                        restartRequested = false;
                        continue;
                    }
                    break;
                }

                var builder = new BoundaryBuilder(doc, selectionTask, false);
                CurveLoop loop = builder.CreateLoop(drawnPoints.ToList());

                // RemovedBadObject means the invalid shape was reported and removed, so drawing
                // resumes from the same points and the user can correct them.
                if (AddLoop(loop, selectionTask, Localizer.Translate(ResourceStrings.Get(-1037883597)), null, true) == ValidationResult.RemovedBadObject)
                {
                    initialPoints = drawnPoints.ToList();
                    continue;
                }

                if (AppConfig.GetCurrentPhase() == CommandId.Close || AppConfig.GetCurrentPhase() == CommandId.Apply)
                    break;
            }
            catch (Exception)
            {
                DrawFinished?.Invoke();
                // DrawFinished is raised before rethrowing, so listeners still leave drawing mode.
                throw;
            }
            finally
            {
                journalWatcher.Stop();
                // Delegates built from the same method on the same zoomFitter compare equal, so
                // this new Action removes the handler that was added above.
                journalWatcher.RemoveZoomHandler(new Action<XYZ, XYZ>(zoomFitter.SetRegion));
            }
        }

        DrawFinished?.Invoke();
        // A Close or Apply phase is left for the caller. Any other phase becomes None.
        if (AppConfig.GetCurrentPhase() != CommandId.Close && AppConfig.GetCurrentPhase() != CommandId.Apply)
            AppConfig.SetCurrentPhase(CommandId.None);
    }

    /// <summary>
    /// Lets the user pick horizontal surface elements and turn them into loops. Picking an element
    /// that was already converted in this pick session removes its loops again and records that
    /// removal. Each picked element may give several loop sets. The first loop of every set shares
    /// one group id, and the other loops get their own ids. All of them carry the source element
    /// id. A settings change during the pick restarts it, and any other cancel ends the mode.
    /// </summary>
    public void PickBoundaryLoop()
    {
        BoundaryPickStarted?.Invoke();

        UIDocument uidoc = uiApplication.ActiveUIDocument;
        Document doc = uidoc.Document;
        // Elements successfully converted during this call. A second pick of the same element
        // toggles it back out.
        HashSet<ElementId> removedFloorIds = new HashSet<ElementId>();

        while (true)
        {
            EnvPlantingSettings selectedRegion = windowController.GetViewModel()?.CaptureSnapshot();
            if (selectedRegion == null)
                break;

            try
            {
                ChangeContext context = new ChangeContext();
                HorizontalSurfaceFilter selectionFilter = new HorizontalSurfaceFilter();
                Reference reference = uidoc.Selection.PickObject(ObjectType.Element, selectionFilter, Localizer.Translate(ResourceStrings.Get(-1037883609)));
                Element element = doc.GetElement(reference);
                context.sourceId = element.Id;

                if (removedFloorIds.Contains(context.sourceId))
                {
                    LoopGroup model = UndoHistory.CurrentEntry();
                    if (model != null)
                    {
                        context.remaining = new List<LoopNode>();
                        context.filterAction = null;
                        context.filterAction = context.FilterBySource;
                        // FilterBySource fills context.remaining, and that list is recorded as the
                        // new entry without the picked element's loops.
                        model.GetLoops().ForEach(context.FilterBySource);
                        UndoHistory.RecordEntry(context.remaining, Localizer.Translate(ResourceStrings.Get(-1037883634)));
                        RebuildScene();
                    }
                    removedFloorIds.Remove(context.sourceId);
                    continue;
                }

                BoundaryBuilder builder = new BoundaryBuilder(doc, selectedRegion, false);
                List<List<CurveLoop>> curveLoops = builder.GetLoopGroups(element);
                // An element that gives no loops is ignored, and picking continues.
                if (!CollectionChecks.HasItems(curveLoops))
                {
                    continue;
                }

                // Example: an element giving two sets, each an outer loop plus one inner loop,
                // produces four loops. Loops 1 and 3 share groupId, loops 2 and 4 get new ids, and
                // loopCounter rises by four.
                Guid groupId = Guid.NewGuid();
                List<LoopNode> updatedBoundaries = new List<LoopNode>();
                foreach (var loopSet in curveLoops)
                {
                    LoopNode firstBoundary = null;
                    foreach (var loop in loopSet)
                    {
                        if (firstBoundary == null)
                        {
                            firstBoundary = new LoopNode(loop, selectedRegion, groupId, true, context.sourceId, default(Guid?), null, loopCounter);
                            updatedBoundaries.Add(firstBoundary);
                        }
                        else
                        {
                            LoopNode cutting = new LoopNode(loop, selectedRegion, Guid.NewGuid(), true, context.sourceId, default(Guid?), null, loopCounter);
                            updatedBoundaries.Add(cutting);
                        }
                        loopCounter++;
                    }
                }

                // With showInvalidShape false, an invalid result only shows a message. The element
                // is marked as converted only when the loops were added.
                if (AddLoops(updatedBoundaries, Localizer.Translate(ResourceStrings.Get(-1037884177)), element.Id, false) == ValidationResult.Success)
                {
                    removedFloorIds.Add(context.sourceId);
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                if (restartRequested)
                {
                    restartRequested = false;
                    continue;
                }
                break;
            }
            catch (Exception)
            {
                BoundaryPickFinished?.Invoke();
                throw;
            }
        }

        BoundaryPickFinished?.Invoke();

        if (AppConfig.GetCurrentPhase() != CommandId.Close && AppConfig.GetCurrentPhase() != CommandId.Apply)
        {
            AppConfig.SetCurrentPhase(CommandId.None);
        }
    }

    /// <summary>
    /// Redraws all previews from the current undo entry inside one transaction group. The region
    /// and edge elements are deleted and their maps cleared. The loops merged by TreeMerger are
    /// drawn through DrawPrimaryNode, which fills createdRegions. Each region is then matched back
    /// to the loop nodes to fill regionLoopIds and loopElementMap, and edges are drawn for every
    /// loop. With no entry or no loops, the old previews are still deleted and nothing new is
    /// drawn.
    /// </summary>
    public void RebuildScene()
    {
        DeleteContext context = new DeleteContext();
        context.document = uiApplication.ActiveUIDocument.Document;
        LoopGroup model = UndoHistory.CurrentEntry();

        SketchNodeBuckets buckets = new SketchNodeBuckets();
        if (model != null && CollectionChecks.HasItems(model.GetLoops()))
        {
            buckets = TreeMerger.MergeGroups(model.GetLoops());
        }
        List<LoopNode> geometryList = buckets.GetPrimaryNodes();

        RevitTransactions.BeginGroup(context.document, ResourceStrings.Get(-1037884207));
        using (Transaction tx = new Transaction(context.document, ResourceStrings.Get(-1037884223)))
        {
            tx.Start();

            foreach (ElementId fillRegionId in loopElementIds)
            {
                // Elements already removed, for example by an undo, are skipped so Delete is
                // called only on ids that still resolve.
                if (fillRegionId != ElementId.InvalidElementId && context.document.GetElement(fillRegionId) != null)
                {
                    context.document.Delete(fillRegionId);
                }
            }
            loopElementIds.Clear();
            edgeLoopIds.Clear();
            regionLoopIds.Clear();
            loopElementMap.Clear();

            foreach (ElementId lineSetId in edgeElementIds)
            {
                if (lineSetId != ElementId.InvalidElementId)
                {
                    Element line = context.document.GetElement(lineSetId);
                    if (line != null && line.IsValidObject)
                    {
                        context.document.Delete(lineSetId);
                    }
                }
            }
            edgeElementIds.Clear();
            edgesByElement.Clear();

            context.createdRegions = new List<(LoopNode, ElementId)>();
            if (geometryList != null && CollectionChecks.HasItems(geometryList))
            {
                context.drawNodeAction = null;
                context.drawNodeAction = context.DrawNode;
                geometryList.ForEach(context.DrawPrimaryNode);

                if (model != null)
                {
                    NodeCollector collector = new NodeCollector();
                    collector.nodes = new List<LoopNode>();
                    collector.collectAction = null;
                    collector.collectAction = collector.CollectNode;
                    model.GetLoops().ForEach(collector.collectAction);

                    foreach (LoopNode node in collector.nodes)
                    {
                        List<ElementId> matchedIds = new List<ElementId>();
                        // Only regions with the same identity are candidates. A region matches
                        // when its token equals the node's, or when it has the same clip flag and
                        // passes either outline check. For example, a region drawn for a merged
                        // node matches every node whose outline passes those checks.
                        foreach (var region in context.createdRegions.Where(item => item.Item1.GetIdentity() == node.GetIdentity()).ToList())
                        {
                            bool matches = false;
                            if (region.Item1.GetToken() == node.GetToken())
                            {
                                matches = true;
                            }
                            else if (region.Item1.IsClip() == node.IsClip())
                            {
                                if (CurveLoopGeometry.IsSameLoopReversed(region.Item1.GetOutline(), node.GetOutline()))
                                {
                                    matches = true;
                                }
                                else if (CurveLoopGeometry.DoLoopsIntersect(node.GetOutline(), region.Item1.GetOutline()))
                                {
                                    matches = true;
                                }
                            }
                            if (matches)
                            {
                                matchedIds.Add(region.Item2);
                                // The first node that claims a region keeps it in regionLoopIds,
                                // while loopElementMap may still list the region under several
                                // nodes.
                                if (!regionLoopIds.ContainsKey(region.Item2))
                                {
                                    regionLoopIds[region.Item2] = node.GetToken();
                                }
                            }
                        }
                        if (CollectionChecks.HasItems(matchedIds))
                        {
                            loopElementMap[node.GetToken()] = matchedIds;
                        }
                    }
                }

                context.drawEdgesAction = null;
                context.drawEdgesAction = context.DrawEdges;
                model.GetLoops().ForEach(context.drawEdgesAction);
            }

            tx.Commit();
        }
        RevitTransactions.CommitGroup();
    }

    /// <summary>
    /// Validates loops and inserts them into a new undo entry. Outer loops are appended as
    /// top-level nodes. Clip loops are attached as children of the first existing loop, by
    /// ascending LoopMeasure, that passes either outline check with them. Loops added earlier in
    /// the same call count as existing. The result is Success, Invalid for an empty or invalid
    /// list, or RemovedBadObject once an invalid shape has been shown and its transaction
    /// committed.
    /// </summary>
    private ValidationResult AddLoops(List<LoopNode> flatBoundaries, string description, ElementId sourceId, bool showInvalidShape)
    {
        if (flatBoundaries == null || !CollectionChecks.HasItems(flatBoundaries))
        {
            return ValidationResult.Invalid;
        }

        bool allValid = true;
        foreach (LoopNode boundary in flatBoundaries)
        {
            if (!PlantingGroupBuilder.IsBoundaryValid(boundary))
            {
                allValid = false;
                break;
            }
        }

        if (!allValid)
        {
            // Without showInvalidShape, an invalid loop gets a message and a redraw, and the model
            // is left unchanged.
            if (!showInvalidShape)
            {
                TaskDialog.Show(Localizer.Translate(ResourceStrings.Get(-1037883783)), Localizer.Translate(ResourceStrings.Get(-1037883497)));
                RebuildScene();
                return ValidationResult.Invalid;
            }

            Document doc = uiApplication.ActiveUIDocument.Document;
            bool committed = false;
            using (Transaction transaction = new Transaction(doc, ResourceStrings.Get(-1037884246)))
            {
                transaction.Start();
                // The first loop's outline becomes a temporary DirectShape, so FailureReporter2
                // can point at the bad geometry within this transaction.
                DirectShape shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                shape.SetShape(flatBoundaries.First().GetOutline().ToArray<GeometryObject>());
                FailureReporter2.ReportFailure(doc, new List<ElementId> { shape.Id });
                committed = transaction.Commit() == TransactionStatus.Committed;
            }
            RebuildScene();
            if (committed)
            {
                return ValidationResult.RemovedBadObject;
            }
            return ValidationResult.Invalid;
        }

        bool isOuter = false;
        SoftscapeViewModel viewModel = windowController.GetViewModel();
        if (viewModel != null)
        {
            // Every loop in the call gets the same role, taken from the selected boundary style:
            // anything but Opening is outer. Without a view model, isOuter stays false and every
            // loop is treated as a clip.
            isOuter = !(viewModel.SelectedBoundaryStyle.BoundaryName.RealName == BoundaryStyleType.Opening);
        }

        LoopGroup doc2 = UndoHistory.CurrentEntry();
        List<LoopNode> flatList = new List<LoopNode>();
        if (doc2 != null)
        {
            flatList = doc2.GetLoops().Select(CachedDelegates.Instance.SelectForAdd).ToList();
        }

        foreach (var boundary in flatBoundaries)
        {
            // Children are cleared so an added loop never brings old nesting with it.
            boundary.GetChildren().Clear();

            if (isOuter)
            {
                boundary.SetIsClip(false);
                flatList.Add(boundary);
            }
            else
            {
                boundary.SetIsClip(true);

                LoopNode closestParent = null;
                // Sorting by LoopMeasure makes the lowest-measure existing loop that passes a
                // check the parent.
                foreach (var existing in flatList.OrderBy(CachedDelegates.Instance.LoopMeasure).ToList())
                {
                    bool intersects = CurveLoopGeometry.IsSameLoopReversed(boundary.GetOutline(), existing.GetOutline());
                    bool reverseIntersects = CurveLoopGeometry.DoLoopsIntersect(existing.GetOutline(), boundary.GetOutline());

                    if (intersects | reverseIntersects)
                    {
                        closestParent = existing;
                        break;
                    }
                }

                if (closestParent != null)
                {
                    closestParent.GetChildren().Add(boundary);
                    closestParent.SetIsHole(true);
                }
                else
                {
                    // A clip that fits no loop is dropped after the message, but the entry is
                    // still recorded below.
                    TaskDialog.Show(Localizer.Translate(ResourceStrings.Get(-1037883783)), Localizer.Translate(ResourceStrings.Get(-1037883532)));
                }
            }
        }

        UndoHistory.RecordEntry(flatList, description);
        RebuildScene();
        return ValidationResult.Success;
    }

    /// <summary>
    /// Wraps one outline in a new top-level LoopNode with a fresh Guid and the next counter value.
    /// </summary>
    private ValidationResult AddLoop(CurveLoop outline, EnvPlantingSettings settings, string description, ElementId sourceId, bool showInvalidShape)
    {
        LoopNode boundary = new LoopNode(outline, settings, Guid.NewGuid(), true, null, default(Guid?), null, loopCounter);
        loopCounter++;
        return AddLoops(new List<LoopNode> { boundary }, description, sourceId, showInvalidShape);
    }

    /// <summary>
    /// Collects outlines depth-first, each parent before its children. The lambda is first declared
    /// as null so its body can call itself.
    /// </summary>
    private List<CurveLoop> CollectOutlines(List<LoopNode> boundaries)
    {
        List<CurveLoop> outlines = new List<CurveLoop>();
        Action<LoopNode> collect = null;
        collect = current =>
        {
            if (current == null)
                return;
            outlines.Add(current.GetOutline());
            current.GetChildren().ForEach(collect);
        };
        boundaries.ForEach(collect);
        return outlines;
    }

    /// <summary>
    /// Builds offset outlines depth-first. Each node's outline is offset as an outer loop, and each
    /// of its children as an opening. Recursion then offsets every child again as an outer loop.
    /// For example, parent P with child C gives P outer, C opening, C outer.
    /// </summary>
    private List<CurveLoop> BuildOffsetOutlines(List<LoopNode> boundaries)
    {
        List<CurveLoop> outlines = new List<CurveLoop>();
        Document doc = uiApplication.ActiveUIDocument.Document;
        Action<LoopNode> build = null;
        build = current =>
        {
            if (current == null)
                return;
            BoundaryBuilder builder = new BoundaryBuilder(doc, current.GetPlane(), false);
            outlines.Add(builder.OffsetLoop(current.GetOutline(), false));
            if (CollectionChecks.HasItems(current.GetChildren()))
            {
                foreach (LoopNode child in current.GetChildren())
                {
                    outlines.Add(builder.OffsetLoop(child.GetOutline(), true));
                }
            }
            current.GetChildren().ForEach(build);
        };
        boundaries.ForEach(build);
        return outlines;
    }

    /// <summary>
    /// Undoes the document's undo stack up to and including the last item whose name equals the
    /// session signature. For example, items [a, sig, b, sig, c] give LastIndexOf 3, so 4
    /// operations are undone. With no match the count is 0 and nothing is undone. Errors during
    /// undo are ignored, and the three id lists are cleared either way.
    /// </summary>
    public void UndoLastOperations()
    {
        int count = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true).ToList().LastIndexOf(AppConfig.GetSignature()) + 1;
        if (count > 0)
        {
            try
            {
                UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, count);
            }
            catch
            {
            }
        }
        edgeElementIds.Clear();
        markerElementIds.Clear();
        loopElementIds.Clear();
    }

    public void StartPlantingProcess()
    {
        PlantingStarted?.Invoke();
        // Removing the handler before adding it keeps it attached exactly once, even when planting
        // is started repeatedly.
        PlantingFamilyManager.ApplicationFacade.ProcessFinished -= OnPlantingProcessFinished;
        PlantingFamilyManager.ApplicationFacade.ProcessFinished += OnPlantingProcessFinished;
        try
        {
            PlantingFamilyManager.ApplicationFacade.Start(uiApplication, true);
            // The phase changes only after Start returns; on failure PlantingFinished is raised
            // and the error is rethrown.
            AppConfig.SetCurrentPhase(CommandId.PlantingStarted);
        }
        catch (Exception)
        {
            PlantingFinished?.Invoke();
            throw;
        }
    }

    /// <summary>
    /// Detaches itself, so it runs once per start, and queues PlantingFinished for the caller's
    /// event handling.
    /// </summary>
    private void OnPlantingProcessFinished(object sender, EventArgs e)
    {
        PlantingFinished?.Invoke();
        PlantingFamilyManager.ApplicationFacade.ProcessFinished -= OnPlantingProcessFinished;
        RevitEventBridge.Submit(CommandId.PlantingFinished);
    }

    /// <summary>
    /// Prepares the document and view, redraws the previews, refreshes the planting groups shown in
    /// the view model, and clears the phase.
    /// </summary>
    internal void FinishAndRefresh()
    {
        SketchHelpers.CreateMarker(uiApplication.ActiveUIDocument.Document);
        ViewSetup.Apply(uiApplication.ActiveUIDocument.Document, uiApplication.ActiveUIDocument.ActiveGraphicalView);
        RebuildScene();
        SoftscapeViewModel viewModel = windowController.GetViewModel();
        if (viewModel != null)
        {
            viewModel.RefreshPlantingGroups();
        }
        AppConfig.SetCurrentPhase(CommandId.None);
    }

    /// <summary>
    /// Shows a message and returns the phase to None, so the caller is not left waiting on a
    /// command.
    /// </summary>
    public void ShowNotImplemented()
    {
        System.Windows.MessageBox.Show(ResourceStrings.Get(-1037884272), ResourceStrings.Get(-1037884283));
        AppConfig.SetCurrentPhase(CommandId.None);
    }

    /// <summary>
    /// Deletes the selected loop after a Yes/No question. No returns to EditLoop. Yes queues the
    /// loop tree's source elements for deletion in CreateGroupsFromSelection, records the list
    /// without the loop, redraws, and clears the selection and markers. A Close or Apply phase is
    /// kept for the caller.
    /// </summary>
    internal void ConfirmDeleteSelected()
    {
        _ = uiApplication.ActiveUIDocument;
        if (selectedLoop == null)
        {
            AppConfig.SetCurrentPhase(CommandId.None);
            return;
        }
        if (System.Windows.MessageBox.Show(
                Localizer.Translate(ResourceStrings.Get(-1037884290)),
                Localizer.Translate(ResourceStrings.Get(-1037884329)),
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
        {
            AppConfig.SetCurrentPhase(CommandId.EditLoop);
            return;
        }

        CollectPendingDeletes(selectedLoop);
        LoopGroup model = UndoHistory.CurrentEntry();
        if (model != null)
        {
            UndoHistory.RecordEntry(RemoveLoop(model.GetLoops(), selectedLoop), Localizer.Translate(ResourceStrings.Get(-1037884329)));
            RebuildScene();
        }
        selectedLoop = null;
        ClearMarkers();

        if (AppConfig.GetCurrentPhase() != CommandId.Close && AppConfig.GetCurrentPhase() != CommandId.Apply)
        {
            AppConfig.SetCurrentPhase(CommandId.None);
        }
    }

    /// <summary>
    /// Removes target from a mapped list of loops and returns that list. If target is a child
    /// anywhere in the tree, it is removed from its parent and the parent is flagged with
    /// SetIsHole. If it is a top-level loop, it is removed. The first remaining loop, by ascending
    /// LoopMeasureForDelete, that passes IsSameLoopReversed with it then gets an Opening copy of
    /// target as a child, after the loops passing the check the other way are removed. If target is
    /// not found, the list comes back without changes.
    /// </summary>
    private List<LoopNode> RemoveLoop(List<LoopNode> loops, LoopNode target)
    {
        List<LoopNode> copies = loops.Select(CachedDelegates.Instance.SelectForDelete).ToList();
        LoopNode parent = null;
        LoopNode child = null;
        foreach (LoopNode item in copies)
        {
            LoopNode found = FindParentOf(item, target.GetToken());
            if (found != null)
            {
                parent = found;
                child = found.GetChildren().First(node => node.GetToken() == target.GetToken());
                break;
            }
        }

        if (parent != null && child != null)
        {
            parent.GetChildren().Remove(child);
            parent.SetIsHole(true);
            return copies;
        }

        LoopNode outer = copies.FirstOrDefault(node => node.GetToken() == target.GetToken());
        if (outer == null)
        {
            return copies;
        }
        copies.Remove(outer);

        foreach (LoopNode candidate in copies.OrderBy(CachedDelegates.Instance.LoopMeasureForDelete).ToList())
        {
            if (CurveLoopGeometry.IsSameLoopReversed(target.GetOutline(), candidate.GetOutline()))
            {
                foreach (LoopNode inner in copies.Where(node => CurveLoopGeometry.IsSameLoopReversed(node.GetOutline(), target.GetOutline())).ToList())
                {
                    copies.Remove(inner);
                }
                // The opening is a new LoopNode built from target, with clip flag, Opening style
                // and no children.
                LoopNode opening = new LoopNode(target);
                opening.SetIsClip(true);
                opening.GetPlane().SetBoundaryStyle(BoundaryStyleType.Opening);
                opening.GetChildren().Clear();
                candidate.GetChildren().Add(opening);
                candidate.SetIsHole(true);
                return copies;
            }
        }
        return copies;
    }

    /// <summary>
    /// Depth-first search for the node whose direct children include token. A node that carries the
    /// token itself does not count.
    /// </summary>
    private LoopNode FindParentOf(LoopNode node, Guid token)
    {
        if (node.GetChildren().Any(child => child.GetToken() == token))
        {
            return node;
        }
        foreach (LoopNode child in node.GetChildren())
        {
            LoopNode found = FindParentOf(child, token);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the source element ids of the loop and all its descendants. Duplicates are allowed,
    /// because deletion later goes through Distinct.
    /// </summary>
    private void CollectPendingDeletes(LoopNode boundary)
    {
        if (boundary == null) return;

        if (boundary.GetElements() != null && CollectionChecks.HasItems(boundary.GetElements()))
        {
            pendingDeleteIds.AddRange(boundary.GetElements());
        }

        boundary.GetChildren().ForEach(CollectPendingDeletes);
    }

    /// <summary>
    /// Edits the vertices of the selected loop tree by picking points. Snap requests are built for
    /// both ends and the midpoint of every edge preview curve, and the highlighter shows them
    /// during the pick. A point on a marker of the active loops tries JoinAtMarker. Otherwise a
    /// point on an active edge splits that edge there. Each successful change is recorded, redrawn
    /// and reselected. A cancel, a missing point or a lost selection ends the loop, and finally
    /// cleans up and returns to EditLoop unless Close or Apply is pending.
    /// </summary>
    public void RunIntersectionEditor()
    {
        HighlightController highlighter;
        UIDocument uiDocument = uiApplication.ActiveUIDocument;
        Document document = uiDocument.Document;
        highlighter = null;
        Dictionary<ItemKey, string> extractedFiles = null;
        try
        {
            IntersectionEditStarted?.Invoke();
            extractedFiles = EmbeddedResources.ExtractEmbeddedFiles();
            // The extracted files supply the marker labels. The same dictionary is deleted in
            // finally, including when extraction or picking throws.
            DrawSettings drawSettings = new DrawSettings { DefaultWidth = 8d, IsEnabled = true, LabelsByKey = extractedFiles };
            // Only edges and markers that belong to the selected loop and the loops collected
            // under it can be picked or edited.
            HashSet<Guid> activeLoopIds = CollectLoopGuids(selectedLoop);

            while (true)
            {
                List<ElementId> edgeIds = edgesByElement
                    .Where(item => activeLoopIds.Contains(item.Value.GetIdentifier()))
                    .Select(CachedDelegates.Instance.SelectedEdgeKey)
                    .ToList();

                List<SketchRequest> requests = new List<SketchRequest>();
                // Snap requests cover every edge preview, not just the active ones, so snapping
                // can also land on neighbouring geometry.
                foreach (ElementId edgeId in edgeElementIds)
                {
                    Element edgeElement = document.GetElement(edgeId);
                    Options options = new Options();
                    options.ComputeReferences = true;
                    options.IncludeNonVisibleObjects = true;
                    foreach (Curve curve in edgeElement.get_Geometry(options).OfType<Curve>().ToList())
                    {
                        List<ElementId> ids = new List<ElementId> { edgeElement.Id };
                        for (int end = 0; end < 2; end++)
                        {
                            requests.Add(new SketchRequest(curve.GetEndPoint(end), ids, ItemKey.EndPoint));
                        }
                        // With normalized evaluation, 0.5 is the midpoint of the curve's parameter
                        // range.
                        requests.Add(new SketchRequest(curve.Evaluate(0.5, true), ids, ItemKey.MidPoint));
                    }
                }

                XYZ hitPoint = null;
                highlighter = new HighlightController(document, requests, drawSettings);
                highlighter.AttachServer();
                try
                {
                    ElementIdSelectionFilter idFilter = new ElementIdSelectionFilter(edgeIds.Concat(markerElementIds).ToList());
                    // ObjectType.PointOnElement is used because the pick's GlobalPoint is needed
                    // as the split or join location.
                    Reference reference = uiDocument.Selection.PickObject(ObjectType.PointOnElement, new LoggingSelectionFilter(highlighter, idFilter), Localizer.Translate(ResourceStrings.Get(-1037884357)));
                    hitPoint = reference.GlobalPoint;
                    // When the highlighter snapped to an endpoint or midpoint request, its origin
                    // replaces the raw pick point. This lets the split land exactly on the snapped
                    // location. A null target gives a null here, and the raw pick point is kept.
                    bool? unsnapped = highlighter?.currentTarget?.GetMode().Equals(ItemKey.Unsnapped);
                    if (unsnapped == false)
                    {
                        hitPoint = highlighter.currentTarget.GetOrigin();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                finally
                {
                    // The highlighter is detached after every pick attempt. A new one is attached
                    // in the next round with that round's requests.
                    highlighter.DetachServer();
                }

                if (hitPoint == null)
                {
                    break;
                }

                KeyValuePair<ElementId, ConnectorData> marker = markersByElement.FirstOrDefault(item =>
                    item.Value.GetConnectors().Any(key => activeLoopIds.Contains(key.GetIdentifier())) &&
                    item.Value.GetPosition().DistanceTo(hitPoint) < AppConfig.DefaultTolerance);

                // A default KeyValuePair means no marker of the active loops lies within
                // DefaultTolerance of the point. A marker hit whose join changes nothing falls
                // through to the edge split below.
                if (!marker.Equals(default(KeyValuePair<ElementId, ConnectorData>)) && JoinAtMarker(marker.Value))
                {
                    if (selectedLoop != null)
                    {
                        activeLoopIds = CollectLoopGuids(selectedLoop);
                    }
                    continue;
                }

                PickResult hitEdge = null;
                // An edge counts as hit only when the point projects onto its curve closer than
                // this distance.
                double tolerance = 9.999999999999999e-06;
                foreach (KeyValuePair<ElementId, PickResult> edge in edgesByElement)
                {
                    if (activeLoopIds.Contains(edge.Value.GetIdentifier()))
                    {
                        IntersectionResult projection = edge.Value.GetBoundaryCurve().Project(hitPoint);
                        if (projection != null && projection.XYZPoint.DistanceTo(hitPoint) < tolerance)
                        {
                            hitEdge = edge.Value;
                            break;
                        }
                    }
                }
                if (hitEdge == null)
                {
                    continue;
                }

                LoopGroup model = UndoHistory.CurrentEntry();
                if (model == null)
                {
                    continue;
                }
                List<LoopNode> loops = model.GetLoops().Select(CachedDelegates.Instance.SelectForSplit).ToList();
                LoopNode loop = PlantingGroupBuilder.FindBoundaryInList(loops, hitEdge.GetIdentifier());
                if (loop == null)
                {
                    continue;
                }
                List<Curve> curves = loop.GetOutline().ToList();
                // GetIndex must address a curve of the loop's current outline. An out-of-range
                // index skips this pick.
                if (hitEdge.GetIndex() < 0 || hitEdge.GetIndex() >= curves.Count)
                {
                    continue;
                }

                Curve splitCurve = curves[hitEdge.GetIndex()];
                IntersectionResult split = splitCurve.Project(hitPoint);
                if (split == null)
                {
                    continue;
                }

                XYZ splitPoint = split.XYZPoint;
                List<Curve> parts = new List<Curve>();
                // The edge becomes two Lines from its ends to the projected point. For example, an
                // edge (0,0)-(10,0) split at (4,0) gives (0,0)-(4,0) and (4,0)-(10,0). Parts no
                // longer than DefaultTolerance are left out.
                Line firstPart = Line.CreateBound(splitCurve.GetEndPoint(0), splitPoint);
                Line secondPart = Line.CreateBound(splitPoint, splitCurve.GetEndPoint(1));
                if (firstPart.Length > AppConfig.DefaultTolerance)
                {
                    parts.Add(firstPart);
                }
                if (secondPart.Length > AppConfig.DefaultTolerance)
                {
                    parts.Add(secondPart);
                }

                List<Curve> newCurves = new List<Curve>();
                // The parts take the hit curve's place, so the other curves keep their order
                // around them.
                for (int index = 0; index < curves.Count; index++)
                {
                    if (index == hitEdge.GetIndex())
                    {
                        newCurves.AddRange(parts);
                    }
                    else
                    {
                        newCurves.Add(curves[index]);
                    }
                }

                try
                {
                    // If the curves cannot be ordered into a valid CurveLoop, the exception is
                    // ignored. Nothing is recorded, and the next pick starts from the unchanged
                    // entry.
                    List<Curve> ordered = CurveLoopGeometry.OrderCurvesConnected(newCurves);
                    loop.SetOutline2(CurveLoop.Create(ordered));
                    loop.SetIsHole(true);
                    UndoHistory.RecordEntry(loops, Localizer.Translate(ResourceStrings.Get(-1037884379)));
                    RebuildScene();
                    LoopGroup updated = UndoHistory.CurrentEntry();
                    // The recorded entry holds new objects, so the selection is looked up by
                    // token. If it is gone, the editor ends.
                    selectedLoop = PlantingGroupBuilder.FindBoundaryInList(updated.GetLoops(), selectedLoop.GetToken());
                    if (selectedLoop != null)
                    {
                        ShowMarkers(selectedLoop);
                        activeLoopIds = CollectLoopGuids(selectedLoop);
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {
            highlighter?.DetachServer();
            IntersectionEditFinished?.Invoke();
            EmbeddedResources.DeleteExtractedFiles(extractedFiles);
            if (AppConfig.GetCurrentPhase() != CommandId.Close && AppConfig.GetCurrentPhase() != CommandId.Apply)
            {
                AppConfig.SetCurrentPhase(CommandId.EditLoop);
            }
        }
    }

    /// <summary>
    /// Merges two straight edges that meet at a marker into one Line. Connectors are grouped per
    /// loop. Only a loop with exactly one incoming and one outgoing key at this marker is changed.
    /// Example: curves A (0,0)-(5,0) and B (5,0)-(10,0) meeting at (5,0) become one line
    /// (0,0)-(10,0), with the other curves kept. Any change records one entry, redraws, reselects
    /// and returns true. Otherwise nothing is recorded and false is returned.
    /// </summary>
    private bool JoinAtMarker(ConnectorData marker)
    {
        LoopGroup model = UndoHistory.CurrentEntry();
        if (model == null)
        {
            return false;
        }
        List<LoopNode> loops = model.GetLoops().Select(CachedDelegates.Instance.SelectForJoin).ToList();
        IEnumerable<IGrouping<Guid, SketchKey>> groups = marker.GetConnectors().GroupBy(CachedDelegates.Instance.SketchKeyGuid);
        bool changed = false;
        foreach (IGrouping<Guid, SketchKey> group in groups)
        {
            LoopNode loop = PlantingGroupBuilder.FindBoundaryInList(loops, group.Key);
            if (loop == null)
            {
                continue;
            }
            List<SketchKey> keys = group.ToList();
            // Exactly two curve ends of the same loop must meet here. A junction of three or more
            // ends is left alone.
            if (keys.Count != 2)
            {
                continue;
            }
            List<Curve> curves = loop.GetOutline().ToList();
            SketchKey incoming = keys.FirstOrDefault(CachedDelegates.Instance.IsIncomingKey);
            SketchKey outgoing = keys.FirstOrDefault(CachedDelegates.Instance.IsOutgoingKey);
            if (incoming == null || outgoing == null)
            {
                continue;
            }
            // GetVersion is the curve index stored when ShowMarkers built the key.
            Curve incomingCurve = curves[incoming.GetVersion()];
            Curve outgoingCurve = curves[outgoing.GetVersion()];
            Line incomingLine = incomingCurve as Line;
            Line outgoingLine = outgoingCurve as Line;
            // Only two Line curves can be merged; arcs or other curves skip this loop.
            if (incomingLine == null || outgoingLine == null)
            {
                continue;
            }
            XYZ start = incomingCurve.GetEndPoint(0);
            XYZ end = outgoingCurve.GetEndPoint(1);
            Line joined;
            try
            {
                // Line.CreateBound throws when the two points are too close, as in a
                // back-and-forth spike, and then that loop is skipped.
                joined = Line.CreateBound(start, end);
            }
            catch (Exception)
            {
                continue;
            }
            List<Curve> newCurves = new List<Curve>();
            int incomingIndex = incoming.GetVersion();
            int outgoingIndex = outgoing.GetVersion();
            for (int index = 0; index < curves.Count; index++)
            {
                if (index != incomingIndex && index != outgoingIndex)
                {
                    newCurves.Add(curves[index]);
                }
            }
            newCurves.Add(joined);
            try
            {
                List<Curve> ordered = CurveLoopGeometry.OrderCurvesConnected(newCurves);
                loop.SetOutline2(CurveLoop.Create(ordered));
                loop.SetIsHole(true);
                changed = true;
            }
            catch (Exception)
            {
            }
        }

        if (changed)
        {
            UndoHistory.RecordEntry(loops, Localizer.Translate(ResourceStrings.Get(-1037884394)));
            RebuildScene();
            LoopGroup updated = UndoHistory.CurrentEntry();
            selectedLoop = PlantingGroupBuilder.FindBoundaryInList(updated.GetLoops(), selectedLoop.GetToken());
            if (selectedLoop != null)
            {
                ShowMarkers(selectedLoop);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Repeatedly lets the user pick marker elements and tries JoinAtMarker for each picked marker.
    /// A cancel or an empty pick ends the loop, and finally returns to EditLoop unless Close or
    /// Apply is pending.
    /// </summary>
    public void PickAndDeleteMarkers()
    {
        UIDocument document = uiApplication.ActiveUIDocument;
        try
        {
            while (true)
            {
                Reference reference;
                try
                {
                    ElementIdSelectionFilter selectionFilter = new ElementIdSelectionFilter(markerElementIds);
                    reference = document.Selection.PickObject(ObjectType.Element, selectionFilter, Localizer.Translate(ResourceStrings.Get(-1037883908)));
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }
                if (reference == null)
                {
                    break;
                }
                if (markersByElement.TryGetValue(reference.ElementId, out ConnectorData marker))
                {
                    JoinAtMarker(marker);
                }
            }
        }
        finally
        {
            if (AppConfig.GetCurrentPhase() != CommandId.Close && AppConfig.GetCurrentPhase() != CommandId.Apply)
            {
                AppConfig.SetCurrentPhase(CommandId.EditLoop);
            }
        }
    }

    /// <summary>
    /// Deletes all marker elements and empties both marker collections. With no markers, it returns
    /// without opening a transaction.
    /// </summary>
    private void ClearMarkers()
    {
        Document doc = uiApplication.ActiveUIDocument.Document;
        if (!CollectionChecks.HasItems(markerElementIds))
        {
            return;
        }
        RevitTransactions.BeginGroup(doc, ResourceStrings.Get(-1037884207));
        using (Transaction transaction = new Transaction(doc, ResourceStrings.Get(-1037883941)))
        {
            transaction.Start();
            foreach (ElementId markerId in markerElementIds)
            {
                if (markerId != ElementId.InvalidElementId)
                {
                    Element markerElement = doc.GetElement(markerId);
                    if (markerElement != null && markerElement.IsValidObject)
                    {
                        doc.Delete(markerId);
                    }
                }
            }
            markerElementIds.Clear();
            markersByElement.Clear();
            transaction.Commit();
        }
        RevitTransactions.CommitGroup();
    }

    /// <summary>
    /// Draws one point marker for each distinct curve endpoint of the loop and its direct children.
    /// Deeper descendants are not included. Coincident endpoints are merged through XyzComparer.
    /// Each marker keeps the SketchKeys (loop token, curve index, end 0 or 1) of every curve end at
    /// its position. A square loop, for example, gives four markers, each with the end of one side
    /// and the start of the next, which is exactly the pair that JoinAtMarker needs.
    /// </summary>
    private void ShowMarkers(LoopNode boundary)
    {
        ClearMarkers();
        Document doc = uiApplication.ActiveUIDocument.Document;
        Dictionary<XYZ, List<SketchKey>> endpoints = new Dictionary<XYZ, List<SketchKey>>(new XyzComparer());
        RevitTransactions.BeginGroup(doc, ResourceStrings.Get(-1037884207));
        using (Transaction transaction = new Transaction(doc, ResourceStrings.Get(-1037883964)))
        {
            transaction.Start();
            Action<LoopNode> indexEndpoints = node =>
            {
                if (node == null)
                {
                    return;
                }
                CurveLoop outline = node.GetOutline();
                if (outline == null)
                {
                    return;
                }
                for (int index = 0; index < outline.Count(); index++)
                {
                    Curve curve = outline.ElementAt(index);
                    if (curve == null)
                    {
                        continue;
                    }
                    XYZ start = curve.GetEndPoint(0);
                    XYZ end = curve.GetEndPoint(1);
                    if (!endpoints.ContainsKey(start))
                    {
                        endpoints[start] = new List<SketchKey>();
                    }
                    endpoints[start].Add(new SketchKey(node.GetToken(), index, 0));
                    if (!endpoints.ContainsKey(end))
                    {
                        endpoints[end] = new List<SketchKey>();
                    }
                    endpoints[end].Add(new SketchKey(node.GetToken(), index, 1));
                }
            };
            indexEndpoints(boundary);
            if (boundary != null && boundary.GetChildren() != null)
            {
                foreach (LoopNode child in boundary.GetChildren())
                {
                    indexEndpoints(child);
                }
            }

            foreach (KeyValuePair<XYZ, List<SketchKey>> entry in endpoints)
            {
                XYZ position = entry.Key;
                List<SketchKey> keys = entry.Value;
                Point point = Point.Create(position);
                if (point == null)
                {
                    continue;
                }
                DirectShape shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                shape.SetShape(new GeometryObject[] { point });
                ElementId shapeId = shape.Id;
                markerElementIds.Add(shapeId);
                ConnectorData connector = new ConnectorData();
                connector.SetPosition(position);
                connector.SetConnectors(keys);
                markersByElement[shapeId] = connector;
            }
            transaction.Commit();
        }

        // The DirectShape flag is set after the creating transaction has committed but still
        // inside the group.
        foreach (ElementId markerId in markerElementIds)
        {
            DirectShape shape = doc.GetElement(markerId) as DirectShape;
            if (shape != null)
            {
                RevitGeometryExtensions.SetDirectShapeFlag(shape, true);
            }
        }
        RevitTransactions.CommitGroup();
    }

    /// <summary>
    /// Restores loops saved on Floor and Toposolid elements that carry the schema's storage. Each
    /// element's JSON becomes a BoundaryDescriptor, planting settings and a transform, and each
    /// stored root becomes a loop that remembers the element as its source. Elements whose data
    /// fails to parse are skipped. Loaded loops become the initial undo entry, and every element
    /// with readable data is hidden in the active view.
    /// </summary>
    public void LoadFromExtensibleStorage()
    {
        Document document = uiApplication.ActiveUIDocument.Document;
        ElementMulticlassFilter classFilter = new ElementMulticlassFilter(new List<Type> { typeof(Floor), typeof(Toposolid) });
        ExtensibleStorageFilter storageFilter = SchemaStorage.CreateFilter();
        LogicalAndFilter logicalAndFilter = new LogicalAndFilter(classFilter, storageFilter);
        List<Element> queryResults = new FilteredElementCollector(document).WherePasses(logicalAndFilter).ToElements().ToList();

        List<LoopNode> loadedLoops = new List<LoopNode>();
        List<ElementId> sourceIds = new List<ElementId>();
        foreach (Element element in queryResults)
        {
            string json = SchemaStorage.ReadValue(element, ResourceStrings.Get(-1037883985));
            if (string.IsNullOrEmpty(json)) continue;
            try
            {
                BoundaryDescriptor descriptor = JsonConvert.DeserializeObject<BoundaryDescriptor>(json);
                if (descriptor == null) continue;
                // The element is hidden even if none of its roots produce a loop, because it is
                // recorded here, before the roots are built.
                sourceIds.Add(element.Id);
                EnvPlantingSettings settings = PlantingGroupBuilder.BuildPlantingGroup(document, descriptor);
                Transform transform = PlantingGroupBuilder.GetTransformFromCurve(document, element, descriptor);
                List<PointNode> roots = descriptor.SourceGeometryRoots;
                if (roots != null && CollectionChecks.HasItems(roots))
                {
                    // All loops from one element share this group id.
                    string groupId = Guid.NewGuid().ToString();
                    foreach (PointNode root in roots)
                    {
                        // The counter advances even when a root gives no loop.
                        LoopNode loop = PlantingGroupBuilder.BuildBoundaryLoop(root, settings, groupId, transform, loopCounter, false);
                        loopCounter++;
                        if (loop != null)
                        {
                            loop.GetElements().Add(element.Id);
                            loadedLoops.Add(loop);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        if (CollectionChecks.HasItems(loadedLoops))
        {
            UndoHistory.SetInitialEntry(loadedLoops, ResourceStrings.Get(-1037884003));
            RebuildScene();
        }

        if (CollectionChecks.HasItems(sourceIds))
        {
            Autodesk.Revit.DB.View activeView = uiApplication.ActiveUIDocument.ActiveView;
            if (activeView != null)
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start(ResourceStrings.Get(-1037884031));
                    activeView.HideElements(sourceIds);
                    transaction.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Steps the undo history back and redraws. When returning to EditLoop, the selection is looked
    /// up by token in the new entry. If found, its settings are loaded while isBusy blocks
    /// OnViewModelPropertyChanged, and markers are redrawn. If not, the selection and markers are
    /// cleared and the phase becomes None.
    /// </summary>
    public void HandleUndoTo(int steps, CommandId phase)
    {
        UndoHistory.Undo(steps);
        RebuildScene();
        if (phase == CommandId.EditLoop)
        {
            bool found = false;
            if (selectedLoop != null && UndoHistory.CurrentEntry() != null)
            {
                LoopNode match = FindLoop(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());
                if (match != null)
                {
                    found = true;
                    selectedLoop = match;
                }
            }
            if (found)
            {
                isBusy = true;
                windowController.GetViewModel()?.ApplySnapshot(selectedLoop.GetPlane());
                isBusy = false;
                ShowMarkers(selectedLoop);
                AppConfig.SetCurrentPhase(CommandId.EditLoop);
                return;
            }
            selectedLoop = null;
            ClearMarkers();
            AppConfig.SetCurrentPhase(CommandId.None);
            return;
        }
        AppConfig.SetCurrentPhase(CommandId.None);
    }

    /// <summary>
    /// Same as HandleUndoTo, but steps forward through the history.
    /// </summary>
    public void HandleRedoTo(int steps, CommandId phase)
    {
        UndoHistory.Redo(steps);
        RebuildScene();
        if (phase == CommandId.EditLoop)
        {
            bool found = false;
            if (selectedLoop != null && UndoHistory.CurrentEntry() != null)
            {
                LoopNode match = FindLoop(UndoHistory.CurrentEntry().GetLoops(), selectedLoop.GetToken());
                if (match != null)
                {
                    found = true;
                    selectedLoop = match;
                }
            }
            if (found)
            {
                isBusy = true;
                windowController.GetViewModel()?.ApplySnapshot(selectedLoop.GetPlane());
                isBusy = false;
                ShowMarkers(selectedLoop);
                AppConfig.SetCurrentPhase(CommandId.EditLoop);
                return;
            }
            selectedLoop = null;
            ClearMarkers();
            AppConfig.SetCurrentPhase(CommandId.None);
            return;
        }
        AppConfig.SetCurrentPhase(CommandId.None);
    }

    /// <summary>
    /// Turns the current loops into host elements. The session's preview operations are first
    /// undone in the document, while the loop model in UndoHistory is kept. Loops are merged and
    /// grouped by group id. A group whose source element already stores matching boundary data is
    /// reused without a new host; every other group gets a new host. Later steps each run in their
    /// own transaction: layer widths, reshaping, stored data, deletion of pending source elements,
    /// and settings. All of this sits inside one transaction group.
    /// </summary>
    public void CreateGroupsFromSelection()
    {
        UndoLastOperations();
        Document doc = uiApplication.ActiveUIDocument.Document;
        LoopGroup model = UndoHistory.CurrentEntry();
        if (model == null || !CollectionChecks.HasItems(model.GetLoops()))
        {
            return;
        }

        // Hosts need a level, so without one nothing is created.
        Level level = GetLevel(doc);
        if (level == null)
        {
            return;
        }

        RevitTransactions.BeginGroup(doc, AppConfig.GetDisplayName());
        PlantingFamilyManager.Main.SoftscapeParametersBL.EnsureInstanceParameters(doc);
        HashSet<ElementId> reusedHostIds = new HashSet<ElementId>();
        SketchNodeBuckets buckets = TreeMerger.MergeGroups(model.GetLoops());
        IEnumerable<IGrouping<Guid, LoopNode>> groups = PlantingGroupBuilder.FlattenBoundaryList(buckets.GetPrimaryNodes())
            .GroupBy(CachedDelegates.Instance.GroupIdOf);
        List<HostObjectSelection> selections = new List<HostObjectSelection>();

        foreach (IGrouping<Guid, LoopNode> group in groups)
        {
            List<LoopNode> loops = group.ToList();
            if (!CollectionChecks.HasItems(loops))
            {
                continue;
            }
            List<LoopNode> secondaryNodes = buckets.GetSecondaryNodes().Where(node => node.GetIdentity() == group.Key).ToList();
            EnvPlantingSettings settings = loops.First().GetPlane();
            ElementId sourceId = ElementId.InvalidElementId;
            LoopNode sourceLoop = loops.FirstOrDefault(CachedDelegates.Instance.HasSourceElements);
            if (sourceLoop != null)
            {
                sourceId = sourceLoop.GetElements().First();
            }

            bool create = true;
            if (sourceId != ElementId.InvalidElementId)
            {
                Element source = doc.GetElement(sourceId);
                if (source != null)
                {
                    string json = SchemaStorage.ReadValue(source, ResourceStrings.Get(-1037883985));
                    if (!string.IsNullOrEmpty(json))
                    {
                        try
                        {
                            BoundaryDescriptor stored = JsonConvert.DeserializeObject<BoundaryDescriptor>(json);
                            BoundaryDescriptor updated = PlantingGroupBuilder.BuildBoundaryData(doc, settings, secondaryNodes, loops);
                            // Matching stored and rebuilt data means the source element already
                            // represents this group. It is kept, and it is exempt from the pending
                            // deletes below.
                            if (PlantingGroupBuilder.IsSameData(stored, updated))
                            {
                                create = false;
                                reusedHostIds.Add(sourceId);
                            }
                        }
                        catch
                        {
                            // Unreadable stored data is treated as a mismatch, so a new host is
                            // created.
                            create = true;
                        }
                    }
                }
            }

            if (create)
            {
                HostObjectSelection selection = CreateHostForGroup(doc, level, loops, settings, secondaryNodes, reusedHostIds);
                if (selection != null)
                {
                    selections.Add(selection);
                }
            }
        }

        // Host ids are de-duplicated, and mesh elements keep only the first element per ElementKey
        // before the floors are reshaped.
        List<ElementId> hostIds = selections.Select(CachedDelegates.Instance.HostIdOf).Distinct().ToList();
        List<Element> meshElements = selections
            .SelectMany(CachedDelegates.Instance.ElementsOf)
            .GroupBy(CachedDelegates.Instance.ElementKey)
            .Select(CachedDelegates.Instance.FirstOfGroup)
            .ToList();

        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(ResourceStrings.Get(-1037884043));
            foreach (HostObjectSelection selection in selections)
            {
                // FinishTop is applied to every host before reshaping. The later pass then applies
                // each host's own logic type.
                CompoundStructureHelper.ApplyLayerWidth(selection.GetHostObject(), GroupNameLogicType.FinishTop);
            }
            transaction.Commit();
        }

        if (CollectionChecks.HasItems(hostIds) && CollectionChecks.HasItems(meshElements))
        {
            PlantingGroupBuilder.ReshapeFloorsFromMeshes(doc, hostIds, meshElements);
        }

        IEnumerable<IGrouping<GroupNameLogicType, HostObjectSelection>> byLogicType = selections.GroupBy(CachedDelegates.Instance.LogicTypeOf);
        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(ResourceStrings.Get(-1037884058));
            foreach (IGrouping<GroupNameLogicType, HostObjectSelection> logicGroup in byLogicType)
            {
                GroupNameLogicType logicType = logicGroup.Key;
                foreach (HostObjectSelection selection in logicGroup)
                {
                    CompoundStructureHelper.ApplyLayerWidth(selection.GetHostObject(), logicType);
                }
            }
            transaction.Commit();
        }

        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(ResourceStrings.Get(-1037884085));
            foreach (HostObjectSelection selection in selections)
            {
                var referenceCurve = PlantingGroupBuilder.GetHostReferenceCurve(doc, selection.GetHostObject());
                PlantingGroupBuilder.SaveBoundaryData(
                    (selection.GetHostObject(), selection.GetTypeNames()),
                    selection.GetPlantingSettings(),
                    selection.GetBoundaryCandidates(),
                    selection.GetAlternateBoundaries(),
                    referenceCurve);
            }
            transaction.Commit();
        }

        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(ResourceStrings.Get(-1037884099));
            // Deleted loops and replaced sources are removed here, after new hosts and data exist.
            // Reused hosts are skipped, and the list is emptied for the next run.
            foreach (ElementId item in pendingDeleteIds.Distinct())
            {
                if (!reusedHostIds.Contains(item))
                {
                    Element elem = doc.GetElement(item);
                    if (elem != null && elem.IsValidObject)
                    {
                        doc.Delete(item);
                    }
                }
            }
            pendingDeleteIds.Clear();
            transaction.Commit();
        }

        // Errors while saving settings are ignored so the transaction group still commits.
        try
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start(ResourceStrings.Get(-1037884125));
                windowController.GetViewModel().SaveSettings();
                transaction.Commit();
            }
        }
        catch (Exception)
        {
        }
        RevitTransactions.CommitGroup();
    }

    /// <summary>
    /// Uses the active view's level, otherwise the first Level in the document. Returns null when
    /// neither exists.
    /// </summary>
    private Level GetLevel(Document doc)
    {
        if (doc.ActiveView.GenLevel != null)
            return doc.GetElement(doc.ActiveView.GenLevel.Id) as Level;
        return new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElement() as Level;
    }

    /// <summary>
    /// Returns a top-level loop with the identity when there is one. Otherwise it searches every
    /// tree in pre-order and returns the first match, or null.
    /// </summary>
    private LoopNode FindLoopByIdentity(List<LoopNode> mainGeometries, Guid finishId)
    {
        foreach (var item in mainGeometries)
        {
            if (item.GetIdentity() == finishId)
            {
                return item;
            }
            PlantingGroupBuilder.FindBoundaryInTree(item, finishId);
        }
        return mainGeometries.SelectMany(item => Flatten(item)).FirstOrDefault(item => item.GetIdentity() == finishId);
    }

    /// <summary>
    /// When source passes IsSameLoopReversed against target, it is placed under the deepest
    /// descendant that also accepts it, or under target itself. Returns false when target does not
    /// accept it.
    /// </summary>
    private bool TryInsertChild(LoopNode target, LoopNode source)
    {
        if (CurveLoopGeometry.IsSameLoopReversed(source.GetOutline(), target.GetOutline()))
        {
            foreach (var item in target.GetChildren())
            {
                if (TryInsertChild(item, source)) return true;
            }

            target.GetChildren().Add(source);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pre-order list of the node and all its descendants.
    /// </summary>
    private List<LoopNode> Flatten(LoopNode geometry)
    {
        List<LoopNode> geometryList = new List<LoopNode>()
        {
            geometry
        };
        foreach (LoopNode item in geometry.GetChildren())
        {
            geometryList.AddRange(Flatten(item));
        }
        return geometryList;
    }

    /// <summary>
    /// Builds one host from a group of loops. Each loop contributes its offset outer outline and
    /// the merged offset outlines of its children as openings. Its area is its measure minus the
    /// opening measures; for example, 100 minus an opening of 20 adds 80 to finishedArea. If the
    /// total leaves no room for plants, it returns null. An existing source element is passed for
    /// reuse only if no earlier group has already taken it.
    /// </summary>
    private HostObjectSelection CreateHostForGroup(Document doc, Level level, List<LoopNode> flatBoundaries, EnvPlantingSettings finishRegion, List<LoopNode> candidateBoundaries, HashSet<ElementId> usedHostIds)
    {
        List<CurveLoop> curveLoops = new List<CurveLoop>();
        BoundaryBuilder builder = new BoundaryBuilder(doc, finishRegion, false);

        double finishedArea = 0d;
        foreach (LoopNode boundary in flatBoundaries)
        {
            double areaWithSizes = 0d;

            CurveLoop mainBoundary = builder.OffsetLoop(boundary.GetOutline(), false);
            // An empty offset loop adds no outline, and the loop's area contribution then starts
            // at zero.
            if (mainBoundary != null && mainBoundary.Any())
            {
                curveLoops.Add(mainBoundary);
                areaWithSizes = builder.GetLoopMeasure(boundary.GetOutline(), false);
            }

            if (boundary.GetChildren() != null && CollectionChecks.HasItems(boundary.GetChildren()))
            {
                foreach (CurveLoop child in CurveLoopOffsetter.MergeOffsetLoops(boundary.GetChildren(), boundary))
                {
                    CurveLoop openingLoop = builder.OffsetLoop(child, true);
                    if (openingLoop != null && openingLoop.Any())
                    {
                        curveLoops.Add(openingLoop);
                        double openingArea = builder.GetLoopMeasure(child, true);
                        areaWithSizes -= openingArea;
                    }
                }
            }

            finishedArea += areaWithSizes;
        }

        if (!PlantingGroupBuilder.HasRoomForPlants(finishedArea, finishRegion))
        {
            return null;
        }

        ElementId insertId = ElementId.InvalidElementId;

        LoopNode insertionBoundary = flatBoundaries.FirstOrDefault(CachedDelegates.Instance.HasSourceElementsForHost);

        if (insertionBoundary != null)
        {
            insertId = insertionBoundary.GetElements().First();
        }

        // Each source element may back only one host per run. A second group pointing at the same
        // element gets a new host.
        if (insertId != ElementId.InvalidElementId && usedHostIds.Contains(insertId))
        {
            insertId = ElementId.InvalidElementId;
        }

        var created = CreateHostElement(doc, level, curveLoops, finishRegion, finishedArea, flatBoundaries.First(), insertId);
        if (created.Item1 != null)
        {
            // The new host id is recorded so later groups cannot reuse it.
            usedHostIds.Add(created.Item1.Id);
            HostObjectSelection selection = new HostObjectSelection();
            selection.SetHostObject(created.Item1);
            selection.SetPlantingSettings(finishRegion);
            selection.SetBoundaryCandidates(candidateBoundaries);
            selection.SetAlternateBoundaries(flatBoundaries);
            selection.SetBoundaryCandidates(created.Item2);
            selection.SetBoundaryCandidates(created.Item3);
            return selection;
        }
        return null;
    }

    /// <summary>
    /// Rolls back the session's document changes before closing the window.
    /// </summary>
    public void ResetSession()
    {
        UndoLastOperations();
        windowController.CloseView();
    }

    /// <summary>
    /// Returns the loop's edge elements followed by every marker that has a connector of the loop.
    /// A marker shared by two loops is returned for both.
    /// </summary>
    private List<ElementId> GetEdgeAndMarkerIds(Guid matchId)
    {
        var ids = new List<ElementId>();
        IEnumerable<ElementId> matchGroups = edgesByElement
            .Where(m => m.Value.GetIdentifier() == matchId)
            .Select(CachedDelegates.Instance.EdgeKeyForGuid);
        ids.AddRange(matchGroups);

        IEnumerable<ElementId> relationshipIds = markersByElement
            .Where(m => m.Value.GetConnectors().Any(item => item.GetIdentifier() == matchId))
            .Select(CachedDelegates.Instance.MarkerKeyForGuid);
        ids.AddRange(relationshipIds);
        return ids;
    }

    /// <summary>
    /// Returns the stored list itself when present, otherwise a new empty list. Callers only read
    /// from it.
    /// </summary>
    private List<ElementId> GetLoopElementIds(Guid boundId)
    {
        if (loopElementMap.TryGetValue(boundId, out var result))
        {
            return result;
        }
        return new List<ElementId>();
    }

    /// <summary>
    /// Lets the window end an undo/redo snapshot phase from outside, so property changes are
    /// handled again.
    /// </summary>
    internal void ClearBusyFlag()
    {
        isBusy = false;
    }

    /// <summary>
    /// Callback for CursorSelectionFilter during a drag; CommitSelectedNode uses the last value.
    /// </summary>
    private void OnCursorMoved(XYZ point)
    {
        currentPoint = point;
    }

    private sealed partial class GuidCollector
    {
        /// <summary>
        /// Result set returned by CollectLoopGuids.
        /// </summary>
        public HashSet<Guid> guidSet;
        /// <summary>
        /// Points to the collector's own method, so that method can recurse through the delegate.
        /// </summary>
        public Action<LoopNode> collectAction;
    }

    private sealed partial class DeleteContext
    {
        /// <summary>
        /// Document where RebuildScene deletes and draws.
        /// </summary>
        public Document document;
        /// <summary>
        /// Each drawn region element paired with the node it was drawn for; the matching pass reads
        /// it after drawing.
        /// </summary>
        public List<(LoopNode, ElementId)> createdRegions;
        /// <summary>
        /// Assigned before drawing starts, so the node drawing methods can call each other through
        /// it.
        /// </summary>
        public Action<LoopNode> drawNodeAction;
        /// <summary>
        /// Draws edge previews for each top-level loop once regions have been matched.
        /// </summary>
        public Action<LoopNode> drawEdgesAction;
    }

    private sealed partial class CachedDelegates
    {
        /// <summary>
        /// One shared instance, so the selector and key delegates are created once and reused for
        /// every query.
        /// </summary>
        public static readonly CachedDelegates Instance = new CachedDelegates();
    }

    private sealed partial class ViewModelContext
    {
        /// <summary>
        /// Name of the changed property, which ApplyToLoop uses to decide what to copy into the
        /// loop.
        /// </summary>
        public string propertyName;
        /// <summary>
        /// View model that raised the change; its values are written into the selected loop.
        /// </summary>
        public SoftscapeViewModel viewModel;
        public RequestController owner;
    }

    private sealed partial class NodeCollector
    {
        /// <summary>
        /// Nodes gathered from the model, which RebuildScene matches against the drawn regions.
        /// </summary>
        public List<LoopNode> nodes;
        /// <summary>
        /// Points to CollectNode, so the collector can walk loop trees through the delegate.
        /// </summary>
        public Action<LoopNode> collectAction;
    }

    private sealed partial class ChangeContext
    {
        /// <summary>
        /// Element whose loops are being removed when it is picked again.
        /// </summary>
        public ElementId sourceId;
        public Action<LoopNode, List<LoopNode>> filterAction;
        /// <summary>
        /// Loops kept by FilterBySource; recorded as the new undo entry.
        /// </summary>
        public List<LoopNode> remaining;
    }
}

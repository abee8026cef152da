/*
 * Implements the curve-drawing selection provider and the small helpers around it.
 * CurveDrawerProvider gets every collaborator through its constructor and runs a drawing session
 * in Start; whether Start returns or throws, its finally block tears down input hooks, command
 * routing, view state and event subscriptions. StopDrawing, UndoLast and RedoLast steer a running
 * session: each sets a mode on the shared sketch state, then calls Accept on the mode controller.
 * The other classes build preview panels, mark elements with extensible storage, compare curves by
 * endpoints and limit picking to single line-like curves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;
using CurveDrawerNS.Utils;
using RevitWPFConnector.Model.Common.Templates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using View = Autodesk.Revit.DB.View;

/// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider" />
internal sealed partial class CurveDrawerProvider : CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider
{
    /// <summary>
    /// Win32 key-state query; the argument is a virtual-key code, and the high bit of the result is
    /// set while that key is down.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int start);
    #region PRIVATE FIELDS
    private readonly SketchOptions _sketchOptions;
    private readonly SketchStateBase _sketchState;
    private readonly ModeController _modeController;
    private readonly DrawerSettings _drawerSettings;
    private readonly ValueProvider _valueProvider;
    private readonly SketchDrawer _sketchDrawer;
    private readonly IRevitDocumentAggregateDataProvider _aggregateDataProvider;
    private readonly PreviewSettings _previewSettings;
    private readonly PickSessionBase _pickSession;
    private readonly CurveCollector _curveCollector;
    private readonly IMEPCurveNullabler _mEPCurveNullabler;
    private readonly SelectionStorage _selectionStorage;
    private readonly GeometryValidator _geometryValidator;
    private readonly PickContext _pickContext;
    private readonly DrawerContext _drawerContext;
    private readonly OverrideManager _overrideManager;
    private readonly MarkStorageBase _markStorage;
    private readonly IViewNavigator _viewNavigator;
    private readonly TransactionRunner _undoRedoActionsStorage;
    private readonly MenuProvider _menuProvider;
    private readonly ElementCache _elementCache;
    private readonly GeometryHelper _geometryHelper;
    private readonly ShortcutHookBase _shortcutHook;
    private readonly CommandRouter _commandRouter;
    private readonly PointPicker _pointPicker;
    private readonly RoutingHelper _routingHelper;
    private readonly ViewHelper _viewHelper;
    private readonly JoinHelper _joinHelper;
    private readonly BoundaryProvider _boundaryProvider;
    private readonly ReferenceResolver _referenceResolver;
    private readonly NavigationHelper _navigationHelper;
    private readonly ViewActionScheduler _viewActionScheduler;
    private readonly ExceptionPresenter _exceptionPresenter;
    private readonly CurveEventSource _curveEventSource;
    private readonly HighlightManager _highlightManager;
    private readonly CurveProcessor _curveProcessor;
    private readonly PlaneTracker _planeTracker;
    private readonly SketchContext _sketchContext;
    private readonly ViewStateRestorer _viewStateRestorer;
    private readonly FeedbackPresenter _feedbackPresenter;
    /// <summary>
    /// Assigned outside the constructor, so members that read it, such as IsInEditSketchMode, need
    /// it set first.
    /// </summary>
    private UIApplication _uiapp;
    private Document _doc;
    private IList<Reference> _currentSelectableEdgeReferences;
    private List<Curve> _previewedCurves;
    private double? _lastUsedAngweForF6;
    private PickResult _currentPipeBowSelectionOption;
    private IList<Reference> _initialReferences;
    private StandardCurveData _currentStandardCurveData;
    private bool _modifyModeInitialParamsPasted;
    internal CurveDrawerManagerOptions options;
    private AlignmentController _alignmentTools;
    /// <summary>
    /// Never left null by SetAlignmentToolsData, which swaps a null argument for an empty list.
    /// </summary>
    internal List<ControlPointData> alignmentToolsData = new();
    private UIDocument _uidoc;
    /// <summary>
    /// Starts at 1, not 0.
    /// </summary>
    private int _stepNumber = 1;
    #endregion
    /// <summary>
    /// Five curve sources: Modify, DrawCurve, MoveByArrow, ModifyByControlPoint and
    /// MoveByPressedMouse.
    /// </summary>
    private IList<CurveSource> _modeFromKeyboardNecessityIfEmpty = new List<CurveSource>() { CurveSource.Modify, CurveSource.DrawCurve, CurveSource.MoveByArrow, CurveSource.ModifyByControlPoint, CurveSource.MoveByPressedMouse };
    public CurveDrawerProvider(SketchOptions sketchOptions, SketchStateBase sketchState, ModeController modeController, DrawerSettings drawerSettings,
        ValueProvider valueProvider, SketchDrawer sketchDrawer, IRevitDocumentAggregateDataProvider aggregateDataProvider, PreviewSettings previewSettings,
        PickSessionBase pickSession, CurveCollector curveCollector, IMEPCurveNullabler mEPCurveNullabler, SelectionStorage selectionStorage,
        GeometryValidator geometryValidator, PickContext pickContext, DrawerContext drawerContext, OverrideManager overrideManager,
        MarkStorageBase markStorage, IViewNavigator viewNavigator, TransactionRunner undoRedoActionsStorage, MenuProvider menuProvider,
        ElementCache elementCache, GeometryHelper geometryHelper, ShortcutHookBase shortcutHook, CommandRouter commandRouter,
        PointPicker pointPicker, RoutingHelper routingHelper, ViewHelper viewHelper, JoinHelper joinHelper, BoundaryProvider boundaryProvider,
        ReferenceResolver referenceResolver, NavigationHelper navigationHelper, ViewActionScheduler viewActionScheduler,
        ExceptionPresenter exceptionPresenter, CurveEventSource curveEventSource, HighlightManager highlightManager,
        CurveProcessor curveProcessor, PlaneTracker planeTracker, SketchContext sketchContext, ViewStateRestorer viewStateRestorer,
        FeedbackPresenter feedbackPresenter)
    {
        _sketchOptions = sketchOptions;
        _sketchState = sketchState;
        _modeController = modeController;
        _drawerSettings = drawerSettings;
        _valueProvider = valueProvider;
        _sketchDrawer = sketchDrawer;
        _aggregateDataProvider = aggregateDataProvider;
        _previewSettings = previewSettings;
        _pickSession = pickSession;
        _curveCollector = curveCollector;
        _mEPCurveNullabler = mEPCurveNullabler;
        _selectionStorage = selectionStorage;
        _geometryValidator = geometryValidator;
        _pickContext = pickContext;
        _drawerContext = drawerContext;
        _overrideManager = overrideManager;
        _markStorage = markStorage;
        _viewNavigator = viewNavigator;
        _undoRedoActionsStorage = undoRedoActionsStorage;
        _menuProvider = menuProvider;
        _elementCache = elementCache;
        _geometryHelper = geometryHelper;
        _shortcutHook = shortcutHook;
        _commandRouter = commandRouter;
        _pointPicker = pointPicker;
        _routingHelper = routingHelper;
        _viewHelper = viewHelper;
        _joinHelper = joinHelper;
        _boundaryProvider = boundaryProvider;
        _referenceResolver = referenceResolver;
        _navigationHelper = navigationHelper;
        _viewActionScheduler = viewActionScheduler;
        _exceptionPresenter = exceptionPresenter;
        _highlightManager = highlightManager;
        _curveProcessor = curveProcessor;
        _planeTracker = planeTracker;
        _sketchContext = sketchContext;
        _viewStateRestorer = viewStateRestorer;
        _feedbackPresenter = feedbackPresenter;
        _curveEventSource = curveEventSource;
    }
    #region UNDO REDO ACTIONS
    public void AlignmentToolsUndo()
    {
        // With no alignment controller, the result falls back to (false, false), so a result is
        // always available to register.
        var result = _alignmentTools?.GetChanges() ?? (false, false);
        // Registration happens only when the value provider exists and resolves to a
        // CurveToolsViewModel; otherwise the result is dropped.
        if (_valueProvider?.Resolve(null, Plugin.Ultimate) is CurveToolsViewModel viewModel)
        {
            viewModel.RegisterTransactionWithResult(result);
        }
    }
    public void AlignmentToolsRedo()
    {
        // Same as undo, but takes the controller's transaction result instead of its changes;
        // (false, false) when there is no controller.
        var result = _alignmentTools?.GetTransactionResult() ?? (false, false);
        if (_valueProvider?.Resolve(null, Plugin.Ultimate) is CurveToolsViewModel viewModel)
        {
            viewModel.RegisterTransactionWithResult(result);
        }
    }
    #endregion
    #region FACADE
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.Start(UIApplication, IList{Curve}, Plane)"/>
    public CurveDrawingResult Start(UIApplication uiapp, IList<Curve> previewCurvesForModifyMode, Plane workPlane)
    {
        try
        {
            // Must run first: the alignment-tool calls and the modify-mode handling below depend
            // on the state it prepares.
            GetNecessityStuff(uiapp);
            // The null-conditional calls let a session run with no alignment controller at all.
            _alignmentTools?.SetSelectionApplyPlane(workPlane);
            _alignmentTools?.WriteProgressRoute();
            var finalResultExitType = IfModifyModeThenPasteValuesAndAcceptFinish(previewCurvesForModifyMode, workPlane);
            // The exit type comes from the modify-mode step, and the curves are whatever
            // _previewedCurves holds once that step returns.
            return new CurveDrawingResult(finalResultExitType, _previewedCurves);
        }
        finally
        {
            // The finally block runs on normal return and on exceptions alike, so pointer
            // listening, the keyboard hook and command routing are always released before Start
            // exits.
            _pointPicker.StopListening();
            _pointPicker.Reset();
            _shortcutHook.Unhook();
            // Detaches the Resolve handler first, clears pending commands, then detaches the
            // router entirely.
            _commandRouter.Detach(new Action<string>(_valueProvider.Resolve));
            _commandRouter.ClearPending();
            _commandRouter.Detach();
            // Both view actions are queued, clearing first and restoring second, before Flush is
            // called.
            _viewActionScheduler.Schedule(ClearViewState);
            _viewActionScheduler.Schedule(_viewStateRestorer.Restore);
            _viewActionScheduler.Flush();
            // Unsubscribing goes through the exception presenter instead of a direct call.
            _exceptionPresenter.Run(UnSubscribeEventHandlers);
            HandleSketchModeFinish();
            // Disposed after sketch-mode finish handling; the selection storage and curve
            // processor are cleared last.
            _alignmentTools?.Dispose();
            _selectionStorage.Clear();
            _curveProcessor.Reset();
        }
    }
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.StopDrawing()"/>
    public void StopDrawing()
    {
        // The mode is set to Idle and then to Close before Accept, so the controller acts on the
        // close request.
        _sketchState.SetMode(ModeKind.Idle);
        _sketchState.SetMode(CurveSource.Close);
        _modeController.Accept();
    }
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.StopAfterFinish"/>
    public void StopAfterFinish()
    {
        _mEPCurveNullabler.SetMepCurvesAbsentableToRents();
    }
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.UndoLast"/>
    public void UndoLast()
    {
        // The undo request is stored as the current mode, then applied by Accept; RedoLast works
        // the same way with RedoLast.
        _sketchState.SetMode(CurveSource.UndoLast);
        _modeController.Accept();
    }
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.RedoLast"/>
    public void RedoLast()
    {
        _sketchState.SetMode(CurveSource.RedoLast);
        _modeController.Accept();
    }
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.SetUndoRedoActions"/>
    public void SetUndoRedoActions(Action freshActionsResetter, Action acceptRedoer, Action acceptFinisher, Func<int> onMoveByArrowCountCatcher, Action<int> onMoveByArrowCountSetter, 
        Func<int> modeCrossingsCounterGetter, Func<int> indexResetInvoker)
    {
        // Arguments are forwarded in a different order from the parameter list: the storage takes
        // acceptRedoer and acceptFinisher before freshActionsResetter.
        _undoRedoActionsStorage.SetUndoRedoActions(acceptRedoer, acceptFinisher, freshActionsResetter, onMoveByArrowCountCatcher, onMoveByArrowCountSetter, modeCrossingsCounterGetter, indexResetInvoker);
    }
    #endregion
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.IsInEditSketchMode"/>
    public bool IsInEditSketchMode()
    {
        // Reads the active document through _uiapp, so it needs _uiapp to be set.
        var result = _markStorage.IsInEditSketchMode(_uiapp.ActiveUIDocument.Document);
        return result;
    }
    public void SetAlignmentToolsData(List<ControlPointData> x)
    {
        alignmentToolsData = x ?? new List<ControlPointData>();
    }
    public List<ControlPointData> GetAlignmentToolsResult()
    {
        // Never returns null; falls back to a new empty list.
        return alignmentToolsData ?? new List<ControlPointData>();
    }
    #region EVENTS
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.TransactionCommittedRollbacked"/>
    public event Action? TransactionCommittedRollbacked;
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.PreviewCurveChanged"/>
    public event Action<IList<Curve>>? PreviewCurveChanged;
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.CurveAdded"/>
    public event Action<IList<EnvCurveElement>>? CurveAdded;
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.CurveRemoving"/>
    public event Action<IList<EnvCurveElement>>? CurveRemoving;
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.CurvesChanged"/>
    public event Action<IList<CurvesChangedArgs>>? CurvesChanged;
    /// <inheritdoc cref="CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider.SelectionChanged"/>
    public event Action<IList<EnvCurveElement>>? SelectionChanged;
    #endregion
}

/// <summary>
/// Preview panel holding one start-endpoint billboard that is visible but not hit-testable, so it
/// does not catch picks; the panel itself is draggable.
/// </summary>
internal sealed class BillboardPanel : CurveShapeBase
{
    private readonly BillboardController _billboard;
    public BillboardPanel(UIApplication app)
        : base(app)
    {
        _billboard = new BillboardController(EndpointKind.Start);
        _billboard.SetVisibility(System.Windows.Visibility.Visible);
        _billboard.SetHitTestable(false);
        GetChildren().Add(_billboard);
        SetDraggable(true);
        // Sets the inherited shape type to the draggable billboard text model.
        shapeType = typeof(DraggableBillboardTextModel3D);
    }
}

/// <summary>
/// Preview panel pairing a linear annotation with billboards at the start and end of the curve.
/// </summary>
internal sealed class LinearPanel : CurveShapeBase
{
    private readonly RadialAnnotation _annotation;
    private readonly BillboardController _startBillboard;
    private readonly BillboardController _endBillboard;
    public LinearPanel(UIApplication app)
        : base(app)
    {
        // The annotation is created for the linear probe shape against Revit's main window handle,
        // then registered with the shape manager.
        _annotation = lineFactory.Create(ProbeShape.Linear, app.MainWindowHandle);
        shapeManager.Register(_annotation);
        _startBillboard = new BillboardController(EndpointKind.Start);
        _endBillboard = new BillboardController(EndpointKind.End);
        GetChildren().Add(_startBillboard);
        GetChildren().Add(_endBillboard);
    }
}

internal sealed partial class SketchMarkStorage : IInSketchModeMarkStorage
{
    private readonly ExtensibleStorageFilter _markFilter;
    private readonly Guid _schemaId = new Guid("00000000-0000-0000-0000-000000000000");
    public SketchMarkStorage()
    {
        _markFilter = new ExtensibleStorageFilter(GetSchemaId());
    }
    /// <summary>
    /// Marks an element by attaching a new, empty entity of the schema to it; as with any Revit
    /// element change, this needs an open transaction.
    /// </summary>
    public void Mark(Element x)
    {
        var schema = GetOrCreateSchema();
        var entity = new Entity(schema);
        x.SetEntity(entity);
    }
    /// <summary>
    /// An element counts as marked when the extensible-storage filter finds an entity of the schema
    /// on it.
    /// </summary>
    public bool IsMarked(Element x)
    {
        var result = _markFilter.PassesFilter(x);
        return result;
    }
}

/// <summary>
/// Treats two curves as equal when their endpoints coincide within 1e-5 in either direction: a line
/// from (0,0,0) to (1,0,0) equals one from (1,0,0) to (0,0,0).
/// </summary>
internal sealed class CurveEndpointComparer : IEqualityComparer<Curve>
{
    public bool Equals(Curve? x, Curve? y)
    {
        var first = new XYZ[] { x.GetEndPoint(0), x.GetEndPoint(1) };
        var second = new XYZ[] { y.GetEndPoint(0), y.GetEndPoint(1) };
        // The first clause tests same-direction endpoints; the second tests reversed order.
        var result = first[0].DistanceTo(second[0]) < 1e-5 && first[1].DistanceTo(second[1]) < 1e-5 ||
                     first[0].DistanceTo(second[1]) < 1e-5 && first[1].DistanceTo(second[0]) < 1e-5;
        return result;
    }
    public int GetHashCode(Curve? x)
    {
        // A constant hash puts every curve in one bucket, so hashed collections decide matches
        // through Equals alone.
        return 1;
    }
}

/// <summary>
/// Picking filter that accepts any element but only references that resolve to exactly one
/// line-like curve.
/// </summary>
internal sealed class SingleCurveFilter : ISelectionFilter
{
    private readonly IRevitDocumentAggregateDataProvider _aggregateDataProvider;
    public SingleCurveFilter()
    {
    }
    public SingleCurveFilter(IRevitDocumentAggregateDataProvider aggregateDataProvider)
    {
        _aggregateDataProvider = aggregateDataProvider;
    }
    public bool AllowElement(Element x)
    {
        return true;
    }
    public bool AllowReference(Reference x, XYZ y)
    {
        var curves = _aggregateDataProvider.GetDetailedCurvesFromReference(x);
        // Elements yielding more than one curve are rejected outright.
        if (curves.Count > 1) return false; // No multi-curve elements as for now
        var oneCurve = curves.FirstOrDefault();
        // With a single curve, the reference passes only if GeomUtils.IsLikeLine returns non-null
        // for it.
        var result = GeomUtils.IsLikeLine(oneCurve) is not null;
        return result;
    }
}

/// <summary>
/// Pointer input handler built on a mouse hook, exposing move, click and cancel events.
/// </summary>
internal sealed class PointerInputHandler : PointPicker
{
    private MouseHook _hook;
    public event Action<System.Drawing.Point>? PointerMoved;
    public event Action<System.Drawing.Point>? PointerClicked;
    public event Action? Cancelled;
}

/*
 * Wraps a curve-drawing session in the Revit UI. Start runs the drawing through
 * StartCurveDrawerArrow, and then, whether that returns or throws, it resets pointer input, edit
 * mode and app settings, re-registers view and document handlers, queues ProcessPendingChanges and
 * stops the curve source and overlay factory. Undo, redo and stop requests become CurveEventArgs
 * or ModifyOptions values applied through curveSettings, each followed by stageController.Start.
 * Alignment-tool undo and redo read a pair of flags from the alignment controller and push them
 * into the main window view model. Control point data is kept in a list field that callers share
 * by reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;

internal sealed partial class CurveDrawerSelectionProvider : ICurveDrawerSelectionProvider
{
    #region Dependencies

    /// <summary>
    /// Every collaborator is injected once through the constructor and kept readonly; the mutable
    /// session state follows below.
    /// </summary>
    private readonly IElementCreator elementCreator;
    private readonly ICurveSettings curveSettings;
    private readonly IStageController stageController;
    private readonly CurveEditorBase curveEditor;
    private readonly CurveProvider2 secondaryCurveProvider;
    private readonly CurveSettingsStore curveSettingsStore;
    private readonly CurveLoopBase curveLoop;
    private readonly IReferenceValidator referenceValidator;
    private readonly IReferenceSetProvider referenceSetProvider;
    private readonly IModifyRunner modifyRunner;
    private readonly IConnectorPreviewHost connectorPreviewHost;
    private readonly EnvCurveSource envCurveSource;
    private readonly IEditLifecycle editLifecycle;
    private readonly IActionDispatcher actionDispatcher;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly IElementResolver elementResolver;
    private readonly IDocumentCleaner documentCleaner;
    private readonly IViewNavigator viewNavigator;
    private readonly CurveStore curveStore;
    private readonly IOffsetApplier offsetApplier;
    private readonly CurveProvider curveProvider;
    private readonly IPointConverter pointConverter;
    private readonly IEditModeController editModeController;
    private readonly IAppSettingsService appSettingsService;
    private readonly IPointerInput pointerInput;
    private readonly IPointPicker pointPicker;
    private readonly IUserControlProvider userControlProvider;
    private readonly IReferenceProcessor referenceProcessor;
    private readonly ICurveProjector curveProjector;
    private readonly IReferenceChooser referenceChooser;
    private readonly IDocumentInitializer documentInitializer;
    private readonly IEnvironmentSubscriber environmentSubscriber;
    private readonly IDeferredActionQueue deferredActionQueue;
    private readonly ICurveElementStore curveElementStore;
    private readonly CurveSource curveSource;
    private readonly OverlayFactory overlayFactory;
    private readonly ICurveListHolder curveListHolder;
    private readonly IElementIdProvider elementIdProvider;
    private readonly IViewActivator viewActivator;
    private readonly RenderBase renderBase;

    #endregion

    private UIApplication uiApplication;
    private Document activeDoc;
    private IList<Reference> previewMgrPickObjAgr;
    private List<Curve> _filteredCurvesFromLines;
    private double? cellSize;
    private LineStyle lineStyle;
    private IList<Reference> pickedObjectListPointLine;
    private CommandOptions commandOptions;
    private bool isStarted;
    internal CurveDrawerManagerOptions options;
    private AlignmentController alignmentController;
    private UIDocument uiDocument;
    /// <summary>
    /// Starts empty so GetAlignmentToolsResult has a list before any data is set;
    /// SetAlignmentToolsData replaces it as a whole.
    /// </summary>
    internal List<ControlPointData> alignmentToolsData = new List<ControlPointData>();
    private IList<CurveEventArgs> allowedEditModesForUndoRedo = new List<CurveEventArgs>()
    {
        CurveEventArgs.Modify,
        CurveEventArgs.DrawCurve,
        CurveEventArgs.MoveByArrow,
        CurveEventArgs.ModifyByControlPoint,
        CurveEventArgs.MoveByPressedMouse,
    };
    private int enterKeyPressCount = 1;
    /// <summary>
    /// Win32 GetAsyncKeyState reports a key's state at the moment of the call, regardless of the
    /// window message queue; the most significant bit of the result is set while the key is down.
    /// </summary>
    [DllImport("user32.dll")] private static extern short GetAsyncKeyState(int vKey);
    /// <summary>
    /// Only stores the dependencies and touches no Revit state, so the object can be built before
    /// any UIApplication is available.
    /// </summary>
    public CurveDrawerSelectionProvider(IElementCreator elementCreator, ICurveSettings curveSettings, IStageController stageController, CurveEditorBase curveEditor, CurveProvider2 secondaryCurveProvider, CurveSettingsStore curveSettingsStore, CurveLoopBase curveLoop, IReferenceValidator referenceValidator, IReferenceSetProvider referenceSetProvider, IModifyRunner modifyRunner, IConnectorPreviewHost connectorPreviewHost, EnvCurveSource envCurveSource, IEditLifecycle editLifecycle, IActionDispatcher actionDispatcher, ISelectionFilterFactory selectionFilterFactory, IElementResolver elementResolver, IDocumentCleaner documentCleaner, IViewNavigator viewNavigator, CurveStore curveStore, IOffsetApplier offsetApplier, CurveProvider curveProvider, IPointConverter pointConverter, IEditModeController editModeController, IAppSettingsService appSettingsService, IPointerInput pointerInput, IPointPicker pointPicker, IUserControlProvider userControlProvider, IReferenceProcessor referenceProcessor, ICurveProjector curveProjector, IReferenceChooser referenceChooser, IDocumentInitializer documentInitializer, IEnvironmentSubscriber environmentSubscriber, IDeferredActionQueue deferredActionQueue, ICurveElementStore curveElementStore, CurveSource curveSource, OverlayFactory overlayFactory, ICurveListHolder curveListHolder, IElementIdProvider elementIdProvider, IViewActivator viewActivator, RenderBase renderBase)
    {
        this.elementCreator = elementCreator;
        this.curveSettings = curveSettings;
        this.stageController = stageController;
        this.curveEditor = curveEditor;
        this.secondaryCurveProvider = secondaryCurveProvider;
        this.curveSettingsStore = curveSettingsStore;
        this.curveLoop = curveLoop;
        this.referenceValidator = referenceValidator;
        this.referenceSetProvider = referenceSetProvider;
        this.modifyRunner = modifyRunner;
        this.connectorPreviewHost = connectorPreviewHost;
        this.envCurveSource = envCurveSource;
        this.editLifecycle = editLifecycle;
        this.actionDispatcher = actionDispatcher;
        this.selectionFilterFactory = selectionFilterFactory;
        this.elementResolver = elementResolver;
        this.documentCleaner = documentCleaner;
        this.viewNavigator = viewNavigator;
        this.curveStore = curveStore;
        this.offsetApplier = offsetApplier;
        this.curveProvider = curveProvider;
        this.pointConverter = pointConverter;
        this.editModeController = editModeController;
        this.appSettingsService = appSettingsService;
        this.pointerInput = pointerInput;
        this.pointPicker = pointPicker;
        this.userControlProvider = userControlProvider;
        this.referenceProcessor = referenceProcessor;
        this.curveProjector = curveProjector;
        this.referenceChooser = referenceChooser;
        this.documentInitializer = documentInitializer;
        this.environmentSubscriber = environmentSubscriber;
        this.deferredActionQueue = deferredActionQueue;
        this.curveElementStore = curveElementStore;
        this.curveSource = curveSource;
        this.overlayFactory = overlayFactory;
        this.curveListHolder = curveListHolder;
        this.elementIdProvider = elementIdProvider;
        this.viewActivator = viewActivator;
        this.renderBase = renderBase;
    }

    public void AlignmentToolsUndo()
    {
        // With no alignment controller the state falls back to (false, false), so an available
        // view model is still given that pair rather than left unchanged.
        var filletVariables = alignmentController?.GetUndoState() ?? (false, false);
        // The view model is requested with a null first argument and Plugin.Ultimate; the as-cast
        // yields null for any other type, and then nothing is applied.
        var viewModel = secondaryCurveProvider?.GetViewModel(null, Plugin.Ultimate) as MainWindowViewModel;
        viewModel?.ApplyState(filletVariables);
    }

    public void AlignmentToolsRedo()
    {
        // Same as AlignmentToolsUndo, but reads the redo state.
        var filletVariables = alignmentController?.GetRedoState() ?? (false, false);
        var viewModel = secondaryCurveProvider?.GetViewModel(null, Plugin.Ultimate) as MainWindowViewModel;
        viewModel?.ApplyState(filletVariables);
    }

    public CurveDrawingResult Start(UIApplication uiApplication, IList<Curve> initialCurves,
        Plane plane)
    {
        // The finally block runs its teardown even when drawing throws; the exception still
        // propagates afterwards.
        try
        {
            SetUiApplication(uiApplication);
            // The plane is set before Initialize, and both calls are skipped when there is no
            // alignment controller.
            alignmentController?.SetPlane(plane);
            alignmentController?.Initialize();
            // C# evaluates arguments left to right, so _filteredCurvesFromLines is read after
            // StartCurveDrawerArrow returns and reflects any value that call stored.
            return new CurveDrawingResult(StartCurveDrawerArrow(initialCurves, plane),
                _filteredCurvesFromLines);
        }
        finally
        {
            // Teardown clicks and then releases pointer input before resetting the edit mode
            // controller.
            pointerInput.Click();
            pointerInput.Release();
            editModeController.Reset();
            // Save with the ApplySetting callback runs before Clear, so it still sees the current
            // settings; the parameterless Save afterwards runs on the cleared state.
            appSettingsService.Save(new Action<string>(secondaryCurveProvider.ApplySetting));
            appSettingsService.Clear();
            appSettingsService.Save();
            // The two view handlers and the view-changed subscription are added each time Start
            // finishes, after the drawing has ended.
            environmentSubscriber.AddDocumentLoadRemoveEventsHandler(new Action<View>(OnActiveViewChanged));
            environmentSubscriber.AddDocumentLoadRemoveEventsHandler(new Action<View>(viewActivator.SetActive));
            environmentSubscriber.SubscribeToViewChanged();
            // ProcessPendingChanges is queued rather than called, so it runs when the deferred
            // queue executes it, not inside this finally block.
            deferredActionQueue.Queue(ProcessPendingChanges);
            AddTransactionManagerActionDg();
            alignmentController?.Finish();
            envCurveSource.Stop();
            overlayFactory.Stop();
        }
    }

    public void StopDrawing()
    {
        // Cancel is applied as a modify option before Close is sent, and then
        // stageController.Start runs, as it does after undo and redo.
        curveSettings.Apply(ModifyOptions.Cancel);
        curveSettings.Apply(CurveEventArgs.Close);
        stageController.Start();
    }

    public void UndoLast()
    {
        // Each undo or redo is a single CurveEventArgs applied through curveSettings, followed by
        // stageController.Start.
        curveSettings.Apply(CurveEventArgs.UndoLast);
        stageController.Start();
    }

    public void RedoLast()
    {
        curveSettings.Apply(CurveEventArgs.RedoLast);
        stageController.Start();
    }

    public void SetUndoRedoActions(Action onClose ,Action onUndo, Action onRedo, Func<int> undoCount, Action<int> setUndoCount, Func<int> redoCount, Func<int> lineUndoCount)
    {
        // The arguments are reordered on the way through: this method receives close first, while
        // the store takes undo, redo and then close.
        curveStore.SetActionsForUndoLastRedoLast(onUndo, onRedo, onClose, undoCount, setUndoCount, redoCount, lineUndoCount);
    }

    public bool IsInEditSketchMode()
    {
        // The constructor leaves uiApplication unset, so this throws if the field hasn't been
        // assigned yet; it checks the document active at call time, not activeDoc.
        return documentCleaner.IsInSketchEditMode(uiApplication.ActiveUIDocument.Document);
    }

    public event Action TransactionCommittedRollbacked;

    public void StopAfterFinish()
    {
        connectorPreviewHost.StopAfterFinish();
    }


    public event Action<IList<Curve>> PreviewCurveChanged;

    public event Action<IList<EnvCurveElement>> CurveAdded;

    public event Action<IList<EnvCurveElement>> CurveRemoving;

    public event Action<IList<CurvesChangedArgs>> CurvesChanged;

    public event Action<IList<EnvCurveElement>> SelectionChanged;

    public void SetAlignmentToolsData(List<ControlPointData> controlPoints)
    {
        // Null is stored as an empty list; the caller's list itself is kept, not copied, so later
        // changes to it show up here.
        alignmentToolsData = controlPoints ?? new List<ControlPointData>();
    }

    public List<ControlPointData> GetAlignmentToolsResult()
    {
        // Returns the stored instance itself; the null check matters only if the internal field
        // was set to null directly.
        return alignmentToolsData ?? new List<ControlPointData>();
    }
}

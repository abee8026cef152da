/*
 * Gathers every service the topography edit command needs, forty-two in all, and stores each one
 * in its own field. The constructor does no other work and checks nothing, so a null argument is
 * kept as null. The class also has slots for Revit session context: the application, UI document,
 * document and an element id, which the constructor leaves null. Most dependencies are readonly,
 * but the segment editor and view navigator fields are writable, so code in the class can replace
 * them after construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyEditCommand : IElementVisibilityChecker
{
    private readonly IInterfaceManager interfaceManager;
    private readonly IDirectShapeManager directShapeManager;
    /// <summary>
    /// Writable, unlike its readonly neighbours, though the constructor still sets it from its
    /// parameter.
    /// </summary>
    private ISegmentEditor segmentEditor;
    private readonly IOeResolver oeResolver;
    private readonly IThresholdSettings thresholdSettings;
    /// <summary>
    /// EventService, ContourStorage, ElementCache and ElementResolver are injected as concrete
    /// types, while the other dependencies are interface-typed.
    /// </summary>
    private readonly EventService eventService;
    private readonly IInnerLineStyler innerLineStyler;
    private readonly ContourStorage contourStorage;
    private readonly ICurveLoopHolder curveLoopHolder;
    private readonly IWindowHost windowHost;
    private readonly IElementProcessor elementProcessor;
    private readonly IStateQuery stateQuery;
    private readonly IApplicationStarter applicationStarter;
    private readonly IEditTypePostMaster editTypePostMaster;
    private readonly ISketchEditor sketchEditor;
    private readonly IToposolidBuilder toposolidBuilder;
    private readonly ICurveLoopExtractor curveLoopExtractor;
    private readonly IDocumentTask documentTask;
    private readonly IPermissionChecker permissionChecker;
    private readonly IOptionsReceiver optionsReceiver;
    private readonly IAppRunner appRunner;
    private readonly ElementCache elementCache;
    private readonly ICurveFetcher curveFetcher;
    private readonly IAppLauncher appLauncher;
    private readonly ITopoSurfaceBuilder topoSurfaceBuilder;
    private readonly IInPlaceCutManager inPlaceCutManager;
    private readonly IActionBinder actionBinder;
    private readonly ISettingsValues settingsValues;
    private readonly ElementResolver elementResolver;
    private readonly IModeSwitcher modeSwitcher;
    private readonly IToolHost toolHost;
    private readonly IFlagResolver flagResolver;
    private readonly ITransactionManager transactionManager;
    private readonly IPointPicker2 pointPicker;
    private readonly IFlagQuery flagQuery;
    private readonly IFlagPairProvider flagPairProvider;
    private readonly IApplicationHook applicationHook;
    private readonly IAppHandler appHandler;
    private readonly IAppInitializer appInitializer;
    private readonly IAppInitializer2 appInitializer2;
    /// <summary>
    /// The document, UI document, application and element id are not parameters of the constructor,
    /// so each stays null until it is assigned.
    /// </summary>
    private Document document;
    private UIDocument uiDocument;
    /// <summary>
    /// Writable, like segmentEditor, so a different navigator can be put in place after
    /// construction.
    /// </summary>
    private IViewNavigator viewNavigator;
    private readonly dd auxiliary;
    private UIApplication uiApplication;
    private ElementId elementId;

    /// <summary>
    /// Each step below only stores a reference and has no side effect, so the order of assignment
    /// does not matter. They follow the parameter list rather than the field declarations.
    /// </summary>
    public TopographyEditCommand(IInterfaceManager interfaceManager, IDirectShapeManager directShapeManager, IModeSwitcher modeSwitcher, IToolHost toolHost, IFlagResolver flagResolver, ITransactionManager transactionManager, IPointPicker2 pointPicker, IFlagQuery flagQuery, IFlagPairProvider flagPairProvider, IApplicationHook applicationHook, IAppHandler appHandler, IAppInitializer appInitializer, IAppInitializer2 appInitializer2, IViewNavigator viewNavigator, dd auxiliary, ISegmentEditor segmentEditor, IOeResolver oeResolver, IThresholdSettings thresholdSettings, EventService eventService, IInnerLineStyler innerLineStyler, ContourStorage contourStorage, ICurveLoopHolder curveLoopHolder, IWindowHost windowHost, IElementProcessor elementProcessor, IStateQuery stateQuery, IApplicationStarter applicationStarter, IEditTypePostMaster editTypePostMaster, ISketchEditor sketchEditor, IToposolidBuilder toposolidBuilder, ICurveLoopExtractor curveLoopExtractor, IDocumentTask documentTask, IPermissionChecker permissionChecker, IOptionsReceiver optionsReceiver, IAppRunner appRunner, ElementCache elementCache, ICurveFetcher curveFetcher, IAppLauncher appLauncher, ITopoSurfaceBuilder topoSurfaceBuilder, IInPlaceCutManager inPlaceCutManager, IActionBinder actionBinder, ISettingsValues settingsValues, ElementResolver elementResolver)
    {
        this.interfaceManager = interfaceManager;
        this.directShapeManager = directShapeManager;
        this.modeSwitcher = modeSwitcher;
        this.toolHost = toolHost;
        this.flagResolver = flagResolver;
        this.transactionManager = transactionManager;
        this.pointPicker = pointPicker;
        this.flagQuery = flagQuery;
        this.flagPairProvider = flagPairProvider;
        this.applicationHook = applicationHook;
        this.appHandler = appHandler;
        this.appInitializer = appInitializer;
        this.appInitializer2 = appInitializer2;
        // Assigned like the readonly fields above it, but it can still be overwritten later.
        this.viewNavigator = viewNavigator;
        this.auxiliary = auxiliary;
        // The second writable dependency; it is set here and can be replaced from within the
        // class.
        this.segmentEditor = segmentEditor;
        this.oeResolver = oeResolver;
        this.thresholdSettings = thresholdSettings;
        this.eventService = eventService;
        this.innerLineStyler = innerLineStyler;
        this.contourStorage = contourStorage;
        this.curveLoopHolder = curveLoopHolder;
        this.windowHost = windowHost;
        this.elementProcessor = elementProcessor;
        this.stateQuery = stateQuery;
        this.applicationStarter = applicationStarter;
        this.editTypePostMaster = editTypePostMaster;
        this.sketchEditor = sketchEditor;
        this.toposolidBuilder = toposolidBuilder;
        this.curveLoopExtractor = curveLoopExtractor;
        this.documentTask = documentTask;
        this.permissionChecker = permissionChecker;
        this.optionsReceiver = optionsReceiver;
        this.appRunner = appRunner;
        this.elementCache = elementCache;
        this.curveFetcher = curveFetcher;
        this.appLauncher = appLauncher;
        this.topoSurfaceBuilder = topoSurfaceBuilder;
        this.inPlaceCutManager = inPlaceCutManager;
        this.actionBinder = actionBinder;
        this.settingsValues = settingsValues;
        // With this store all forty-two injected fields are set, and nothing else in the object
        // has been initialized.
        this.elementResolver = elementResolver;
    }
}

/*
 * Topography edit command derived from TopoCommandBase that receives its whole working set through
 * the constructor. It takes twenty-one services covering element ids, UI hosting, state, units,
 * settings, context, points, interface, direct shapes, view navigation, references, operations,
 * thresholds, toposolid building, sketches, drawing, element processing, display style and
 * visibility. The Revit application, UI document and document fields are kept separately and are
 * not set here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoEditCommand : TopoCommandBase
{     
    private readonly IElementIdSource _ElementIdSource;
    private readonly IUIHost _UiHost;
    private readonly IStateQuery _StateQuery;
    private readonly IUnitFormatter _UnitFormatter;
    private readonly ISettingsValues _SettingsValues;
    private readonly IContextManager _ContextManager;
    private readonly IToolHost _ToolHost;
    private readonly IPointManager _PointManager;
    private readonly IInterfaceManager _InterfaceManager;
    private readonly IDirectShapeManager _DirectShapeManager;
    private readonly IViewNavigator _ViewNavigator;
    private readonly IReferenceHighlighter _ReferenceHighlighter;
    private readonly IReferenceResolver2 _ReferenceResolver;
    /// <summary>
    /// This field is typed as the interface that TopoBorderEditor implements, so a TopoBorderEditor
    /// instance can be supplied here.
    /// </summary>
    private readonly IOperationExecutor _OperationExecutor;
    private readonly IThresholdSettings _ThresholdSettings;
    /// <summary>
    /// IToposolidBuilder, ISketchEditor, IElementProcessor and IVisibilityController are also
    /// constructor parameters of TopoBorderEditor.
    /// </summary>
    private readonly IToposolidBuilder _ToposolidBuilder;
    private readonly ISketchEditor _SketchEditor;
    private readonly IDrawingController _DrawingController;
    private readonly IElementProcessor _ElementProcessor;
    private readonly IDisplayStyleProvider _DisplayStyleProvider;
    private readonly IVisibilityController _VisibilityController;
    /// <summary>
    /// These fields are mutable and not set by the constructor, unlike the readonly services above,
    /// so they stay null until other code assigns them.
    /// </summary>
    private UIApplication _UiApplication;
    private UIDocument _UiDocument;
    private Document _Document;

    /// <summary>
    /// Each argument is stored as given, with no null checks.
    /// </summary>
    public TopoEditCommand(IElementIdSource elementIdSource, IUIHost uiHost, IStateQuery stateQuery, IUnitFormatter unitFormatter, ISettingsValues settingsValues, IContextManager contextManager, IToolHost toolHost, IPointManager pointManager, IInterfaceManager interfaceManager, IDirectShapeManager directShapeManager, IViewNavigator viewNavigator, IReferenceHighlighter referenceHighlighter, IReferenceResolver2 referenceResolver, IOperationExecutor operationExecutor, IThresholdSettings thresholdSettings, IToposolidBuilder toposolidBuilder, ISketchEditor sketchEditor, IDrawingController drawingController, IElementProcessor elementProcessor, IDisplayStyleProvider displayStyleProvider, IVisibilityController visibilityController)
    {       
        _ElementIdSource = elementIdSource;
        _UiHost = uiHost;
        _StateQuery = stateQuery;
        _UnitFormatter = unitFormatter;
        _SettingsValues = settingsValues;
        _ContextManager = contextManager;
        _ToolHost = toolHost;
        _PointManager = pointManager;
        _InterfaceManager = interfaceManager;
        _DirectShapeManager = directShapeManager;
        _ViewNavigator = viewNavigator;
        _ReferenceHighlighter = referenceHighlighter;
        _ReferenceResolver = referenceResolver;
        _OperationExecutor = operationExecutor;
        _ThresholdSettings = thresholdSettings;
        _ToposolidBuilder = toposolidBuilder;
        _SketchEditor = sketchEditor;
        _DrawingController = drawingController;
        _ElementProcessor = elementProcessor;
        _DisplayStyleProvider = displayStyleProvider;
        _VisibilityController = visibilityController;
    }
}

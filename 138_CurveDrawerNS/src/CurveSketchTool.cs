/*
 * Holds the state, constructors and a few picking rules for an add-in that sketches curves in
 * Revit and previews them in a HelixToolkit SharpDX scene. The selection filters run while Revit
 * asks whether an element or reference may be picked. PickableCurveFilter admits an element only
 * when a transform can be found from a source curve to that element's cached curve. LineSnapFilter
 * and CurvePointFilter accept every element and use each reference query to rebuild a preview
 * curve, which they pass to previewChanged. Other classes mostly store services injected through
 * their constructors, and several Action fields act as callbacks that stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using global::Autodesk.Revit.DB;
using global::Autodesk.Revit.DB.ExtensibleStorage;
using global::Autodesk.Revit.UI;
using global::Autodesk.Revit.UI.Selection;
using global::HelixToolkit.Wpf.SharpDX;
using global::CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using global::CurveDrawerNS.Entities.Common.XYZComparerNS;
using global::CurveDrawerNS.Entities.CurveElementManagerNS;
using global::CurveDrawerNS.Entities.Data;
using global::CurveDrawerNS.Entities.MultilangManagerNS;
using global::CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using global::CurveDrawerNS.Misc;

/// <summary>
/// Holds the scene models for one radial annotation: two line models, a mesh, dimension text and a
/// label. It also keeps the start and end points, segment indices and callbacks for point, text,
/// update and removal changes.
/// </summary>
internal class RadialAnnotation
{
    protected readonly LineGeometryModel3D PrimaryLineModel;
    protected readonly LineGeometryModel3D SecondaryLineModel;
    protected readonly SplineBase SceneBuilder;
    private readonly SceneHost sceneHost;
    protected readonly BillboardTextModel3D DimensionTextModel;
    private readonly GroupModel3D group;
    protected readonly BillboardSingleText3D LabelText;
    protected readonly ViewOptions Converter;
    private XYZ startPoint;
    private XYZ endPoint;
    /// <summary>
    /// These public counters start at zero and are not guarded, so any caller may overwrite them.
    /// </summary>
    public int SegmentCount = 0;
    public int FirstIndex = 0;
    public int LastIndex = 0;
    protected readonly MeshGeometryModel3D MeshModel;
    private Action<XYZ> pointChanged;

    private Action<string> textChanged;

    /// <summary>
    /// Flag kept beside the change callbacks; it is private, so only code inside this class can
    /// read or set it.
    /// </summary>
    private bool isUpdating;

    protected readonly ModelState Scheduler;

    protected readonly EmptyDelegateCache Sampler;
    private Action updated;
    private Action<RadialAnnotation> removed;

    private PickResult pickResult;
}

/// <summary>
/// Sketching tool built on PickContext. Its services are fixed at construction, while the shape,
/// document, endpoint kind, active flag, last point and picked references change as a sketch runs.
/// </summary>
internal sealed class CurveSketchTool : PickContext
{
    private readonly CurveDataProvider dataProvider;
    private readonly ApplicationContext context;
    private readonly ElementCache elementCache;
    private readonly CommandRouter commandRouter;
    private readonly ModeController modeController;
    private readonly SketchStateBase sketchState;
    private readonly IRTreeXYZComparer comparer;

    private readonly SceneHost sceneHost;

    private CurveShapeBase shape;
    private UIApplication uiApplication;
    private Document document;
    private EndpointKind endpointKind;
    private bool isActive;

    public CurveSketchTool(CurveDataProvider dataProvider, ApplicationContext context, ElementCache elementCache,
        CommandRouter commandRouter, ModeController modeController, SketchStateBase sketchState,
        IRTreeXYZComparer comparer, SceneHost sceneHost)
    {
        // The constructor only stores the injected services. uiApplication, document, shape and
        // lastPoint stay null, and isActive stays false, until other code sets them.
        this.dataProvider = dataProvider;
        this.context = context;
        this.elementCache = elementCache;
        this.commandRouter = commandRouter;
        this.modeController = modeController;
        this.sketchState = sketchState;
        this.comparer = comparer;
        this.sceneHost = sceneHost;
    }

    private XYZ lastPoint;
    IList<Reference> references;
    private Action<bool> activeChanged;
    private Action completed;
    private Action cancelled;
}

internal sealed partial class CurveEndpoints
{
    [CompilerGenerated, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Curve curve;

    [CompilerGenerated, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Element element;

    [CompilerGenerated, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly XYZ endPoint;

    [CompilerGenerated, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly XYZ startPoint;

    /// <summary>
    /// Builds endpoints from two points alone, so curve and element keep their default null.
    /// </summary>
    private CurveEndpoints(XYZ endPoint, XYZ startPoint)
    {
        this.endPoint = endPoint;
        this.startPoint = startPoint;
    }

    /// <summary>
    /// Takes the end point straight from parameter 1 of the curve. The start point comes from
    /// FindStartPoint and not from GetEndPoint(0), so it may differ from the curve's raw start.
    /// </summary>
    public CurveEndpoints(Curve source)
    {
        endPoint = source.GetEndPoint(1);
        startPoint = FindStartPoint(source);
        curve = source;
    }
}

internal sealed partial class CurveSequence
{
    [CompilerGenerated, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double elevation = 0d;

    public IList<EnvCurveElement> CurveElements = new List<EnvCurveElement>();
    public List<PreviewState> Segments = new();
    public List<VertexPoint> Vertices = new();
    public List<TrajectoryCurve> Trajectories = new();

    public CurveSequence()
    {
    }

    /// <summary>
    /// Takes the elements as given without copying the list. The elevation comes from the Z of the
    /// first element's original curve start, so the list must hold at least one element.
    /// </summary>
    public CurveSequence(IList<EnvCurveElement> elements)
    {
        CurveElements = elements;
        SetElevation(elements.FirstOrDefault().OriginalCurve.GetEndPoint(0).Z);
        Trajectories = elements.Select(ToTrajectory).ToList();
        // Segments are rebuilt only after Trajectories has been filled from the same elements.
        // Vertices are updated last, after the segments exist.
        RebuildSegments();
        UpdateVertices();
    }
}

internal static class GeometryConstants
{
    /// <summary>
    /// A plain static field, not const or readonly, so code anywhere can reassign it at run time
    /// and every reader then sees the new value.
    /// </summary>
    public static double Tolerance = 0.0026;
}

internal sealed class CurvePickTool : CurveToolBase
{
    private readonly UIApplication uiApplication;
    private Curve activeCurve;
    private readonly Selection selection;
    private readonly Document document;
    private readonly DrawerContext drawerContext;
    private readonly SketchDrawer sketchDrawer;
    private readonly ValueProvider valueProvider;
    private readonly SketchStateBase sketchState;
    private readonly CurveDataProvider dataProvider;
    private readonly ElementCache elementCache;
    private readonly GeometryHelper geometryHelper;
    private readonly CommandRouter commandRouter;
    private readonly PointPicker pointPicker;
    private readonly CurveEventSource curveEvents;
    private readonly ToolSettings toolSettings;
    private CurveSettings settings;
}

internal sealed class DefaultTool2 : CurveToolBase2
{
}

internal sealed class CurveSpatialIndex
{
    private readonly IDictionary<ElementId, GeometryGroup> groups;
    /// <summary>
    /// Not readonly, unlike the other fields, so the R-tree of curves can be replaced by a rebuilt
    /// one, while the id-to-group map stays the same instance.
    /// </summary>
    private RTree.RTree<Curve> tree;
    private readonly CurveMeasure measure;
    private readonly GeometryElement geometry;
}

internal sealed class PickableCurveFilter : ISelectionFilter
{
    private readonly ElementFilter elementFilter;
    private readonly ElementCache elementCache;
    private readonly TransformFinder transformFinder;
    private readonly Curve sourceCurve;

    /// <summary>
    /// An element passes only if the base element filter accepts it and the transform finder
    /// returns a non-null transform from sourceCurve to the element's cached curve. A null
    /// transform means the element is rejected.
    /// </summary>
    public bool AllowElement(Element element)
    {
        if (!elementFilter.PassesFilter(element))
        {
            return false;
        }

        // The curve comes from the element cache by id and is not read from the element again.
        Curve test = elementCache.GetCurve(element.Id);
        Transform transform = transformFinder.FindTransform(null, sourceCurve, test);
        return transform != null;
    }

    /// <summary>
    /// Every reference is accepted, so element-level checks alone decide what can be picked.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ xyzPoint) => true;
}

internal sealed class ViewSetup : ViewSetupBase
{
    private Document document;
    private readonly ElementCache elementCache;
    private readonly TransactionRunner transactionRunner;
    private readonly ApplicationContext context;
    private double scale;

    public ViewSetup(ElementCache elementCache, TransactionRunner transactionRunner, ApplicationContext context)
    {
        this.elementCache = elementCache;
        this.transactionRunner = transactionRunner;
        this.context = context;
    }
}

internal sealed class RadialSketchCommand : CurveShapeBase
{
    private readonly RadialAnnotation annotation;
    private readonly BillboardController startController;
    private readonly BillboardController middleController;
    private readonly BillboardController endController;

    /// <summary>
    /// The base constructor runs first, so lineFactory, shapeManager and sceneRenderer are ready
    /// before the radial annotation is created from the main window handle and registered as a
    /// model.
    /// </summary>
    public RadialSketchCommand(UIApplication application) : base(application)
    {
        annotation = lineFactory.CreateAnnotation(ProbeShape.Radial, application.MainWindowHandle);
        shapeManager.AddModel(annotation);
        // Three billboard controllers, one for each of the start, middle and end points, are added
        // to the billboard layer in that order.
        startController = new BillboardController(EndpointKind.Start);
        middleController = new BillboardController(EndpointKind.Middle);
        endController = new BillboardController(EndpointKind.End);
        GetBillboardLayer().AddController(startController);
        GetBillboardLayer().AddController(middleController);
        GetBillboardLayer().AddController(endController);
        // Puts the dimension line on the Dimension scene layer, which PreviewStyle maps to its
        // dimension style.
        sceneRenderer.AssignLayer(dimensionLine, SceneLayers.Dimension);
    }
}

internal sealed partial class SettingsStorageFilter : ElementFilter2
{
    /// <summary>
    /// Field initializers run before the constructor body, so schemaId already exists when
    /// GetSchemaGuid is called below. Guid.Parse throws FormatException if the decoded text is not
    /// a valid GUID.
    /// </summary>
    private readonly Guid schemaId = Guid.Parse(ResourceDecoder.Decode(-359545113));
    private readonly ExtensibleStorageFilter storageFilter;

    public SettingsStorageFilter()
    {
        // The extensible storage filter is created once here and reused for the life of this
        // filter.
        storageFilter = new ExtensibleStorageFilter(GetSchemaGuid());
    }
}

internal sealed class PreviewCurveCommand : CurveShapeBase
{
    public IList<Curve> PreviewCurves = new List<Curve>();
    /// <summary>
    /// Opaque preview colour with full red and blue and no green, which is magenta.
    /// </summary>
    private System.Windows.Media.Color previewColor = new System.Windows.Media.Color()
    {
        A = 255, R = 255, G = 0, B = 255
    };

    public PreviewCurveCommand(UIApplication application) : base(application)
    {
        // Preview-only command: the dimension and billboards are hidden at construction, so only
        // PreviewCurves is drawn.
        ShowDimension(false);
        ShowBillboards(false);
    }
}

internal sealed class DirectShapeCommand : SketchOptions
{
    private Document document;

    /// <summary>
    /// New shapes default to the Generic Model category unless this id is changed.
    /// </summary>
    private ElementId
        categoryId = new(BuiltInCategory.OST_GenericModel);
}

internal sealed partial class LineSnapFilter : ISelectionFilter
{
    private readonly Line firstLine;
    private readonly Line secondLine;
    private System.Drawing.Point lastCursor;
    /// <summary>
    /// Holds the answer for lastCursor so that repeated queries at the same screen position can
    /// skip the intersection work.
    /// </summary>
    private bool lastResult;

    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action<IList<Curve>, double?> previewChanged;

    public LineSnapFilter(UIApplication application, Line firstLine, Line secondLine)
    {
        this.firstLine = firstLine;
        this.secondLine = secondLine;
    }

    public bool AllowElement(Element element) => true;

    /// <summary>
    /// Uses the Windows Forms screen cursor, not the model position, as the cache key. If
    /// IsSameCursor matches the last cursor, the previous answer comes back without a new preview.
    /// Otherwise the intersection of the two lines at this position is computed, sent to
    /// previewChanged, and a non-null result allows the reference.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        System.Drawing.Point xyz = System.Windows.Forms.Cursor.Position;
        if (IsSameCursor(lastCursor, xyz))
        {
            return lastResult;
        }

        // The cursor is stored before calculating, so the next query at this position returns
        // lastResult.
        lastCursor = xyz;
        Curve test = new LineIntersectionCalculator(firstLine, secondLine, position).Calculate();
        previewChanged?.Invoke(new List<Curve>() {test}, null);
        lastResult = test != null;
        return lastResult;
    }
}

internal sealed partial class PreviewStyleManager : OptionsProvider
{
    private UIApplication uiApplication;

    private (Autodesk.Revit.DB.Color, Autodesk.Revit.DB.Color, Autodesk.Revit.DB.Color, bool)
        colors;

    private Dictionary<SceneLayers, PreviewStyle> styles;
    private Document document;
    private double scale;
    private UIDocument uiDocument;
    private IList<View> views;

    private sealed partial class PreviewStyle
    {
        /// <summary>
        /// Each scene layer gets its own setup method. Any layer outside the five listed throws
        /// ArgumentOutOfRangeException carrying the layer value.
        /// </summary>
        public PreviewStyle(Document document, SceneLayers layer)
        {
            this.document = document;
            // styleId is reset to InvalidElementId before the per-layer setup runs, so it keeps
            // that value unless the chosen Create method assigns one.
            styleId = ElementId.InvalidElementId;
            switch (layer)
            {
                case SceneLayers.Preview:
                    CreatePreviewStyle();
                    break;
                case SceneLayers.Dimension:
                    CreateDimensionStyle();
                    break;
                case SceneLayers.AdditionalGeometry:
                    CreateAdditionalGeometryStyle();
                    break;
                case SceneLayers.BackgroundLine:
                    CreateBackgroundLineStyle();
                    break;
                case SceneLayers.BlackLine:
                    CreateBlackLineStyle();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(ResourceDecoder.Decode(-359537015),
                        layer, null);
            }
        }

        private readonly Document document;
        private ElementId styleId;

        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.Windows.Media.Color color;

        [CompilerGenerated]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double weight;
    }
}

internal sealed class CurvePointFilter : ISelectionFilter
{
    private readonly Document document;
    private XYZ lastPoint;
    private IList<XYZ> points;
    private readonly EnvCurveType curveType;

    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action<IList<Curve>, double?> previewChanged;

    public CurvePointFilter(UIApplication application, EnvCurveType curveType)
    {
        lastPoint = null;
        this.curveType = curveType;
    }

    public bool AllowElement(Element element) => true;

    /// <summary>
    /// Accepts every reference, but rebuilds the preview only when the picked global point has
    /// moved at least the fixed distance from lastPoint. lastPoint updates only on a rebuild, so a
    /// series of small moves, each under the threshold, can add up before a refresh happens.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        var test = reference.GlobalPoint;
        if (lastPoint != null && test.DistanceTo(lastPoint)
            < 0.0032808398950131233)
        {
            return true;
        }

        lastPoint = test;
        // Builds the trial curve from a copy of the fixed points plus the current point, so the
        // points list itself is not changed. For example, two fixed points and the cursor give a
        // three-point curve of curveType.
        Curve test2 = new EnvCurveSpec(new List<XYZ>(points)
        {
            test
        }, curveType).CreateCurve();
        previewChanged?.Invoke(new List<Curve>() {test2}, null);
        return true;
    }
}

internal sealed class AutoSaveTracker : AutoSaveBase
{
    private DateTime lastSaveTime;
    private string documentPath;
    private long changeCount;
    private bool isEnabled;
    private UIApplication uiApplication;
    private UIDocument uiDocument;
    private bool isSaving;

    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action saved;
}

internal sealed class ViewTransformTool : GeometryHelper
{
    private UIDocument uiDocument;
}

internal sealed class CurveElementCollector : ElementCache
{
    private readonly ElementFilter filter;
    private Document document;

    private Dictionary<long, EnvCurveElement>
        elements;

    /// <summary>
    /// The dictionary starts empty. The filter is taken once from filterSource at construction and
    /// is not fetched again.
    /// </summary>
    public CurveElementCollector(ElementFilter2 filterSource)
    {
        elements = new Dictionary<long, EnvCurveElement>();
        filter = filterSource.GetFilter();
    }
}

internal sealed class CurveEditorCommand : EnvCurveEditorBase
{
    private readonly SketchStateBase sketchState;
    private readonly SketchDrawer sketchDrawer;
    private readonly ValueProvider valueProvider;
    private readonly DrawerContext drawerContext;
    private readonly AppServices appServices;
    private readonly Document document;
    private readonly UIApplication uiApplication;
    private readonly ModifyType modifyType;
    private readonly Selection selection;
    private readonly CurveSource curveSource;
    private readonly TransactionRunner transactionRunner;
    private readonly ElementCache elementCache;
    private readonly CommandRouter commandRouter;
    private readonly GeometryHelper geometryHelper;
    private readonly PointPicker pointPicker;
    private readonly ModeController modeController;
    private readonly IViewNavigator viewNavigator;
    private readonly OptionsProvider optionsProvider;
    private readonly CurveEventSource curveEvents;
    private readonly SketchCommandBase sketchCommand;
    private readonly SettingsStore2 settingsStore;
    private readonly ToolSettings toolSettings;
}

internal sealed class TransactionHandler : ValueProvider
{
    private readonly SketchStateBase sketchState;
    private CurveToolsViewModel viewModel;

    public TransactionHandler(SketchStateBase sketchState)
    {
        this.sketchState = sketchState;
    }
}

internal sealed class ClosedLoopMessage : MessageDefinition
{
    public ClosedLoopMessage()
    {
        // The message id is parsed from a decoded resource, and the main and quit texts come from
        // the language lookup when this message is constructed.
        Id = Guid.Parse(ResourceDecoder.Decode(-359533157));
        Message =
            MessageLookup.GetText(MultiLangKey
                .MsgLinesMustBeClosedLoops);
        QuitMessage = MessageLookup.GetText(MultiLangKey.MsgQuitSketching);
    }
}

internal sealed class MouseState : MouseMonitorBase
{
    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action clicked;

    private bool isPressed;
    /// <summary>
    /// Null while no press or movement has been recorded.
    /// </summary>
    private System.Drawing.Point? pressPoint;
    private System.Drawing.Point? currentPoint;
    private bool isDragging;
}

internal sealed class ModeController2 : TransactionRunner
{
    private readonly ElementCache elementCache;

    /// <summary>
    /// The delegate fields are not set by the constructor and stay null until other code assigns
    /// them.
    /// </summary>
    private Func<int> countProvider;

    private Action<int> countSetter;

    private Action beforeRun;

    private Action afterRun;

    private Action cancelled;

    private Func<int> endIndexProvider;

    private Document document;

    private Func<int> startIndexProvider;

    private readonly TransactionServices transactions;

    /// <summary>
    /// Stores only the cache and transaction services. The document is set later.
    /// </summary>
    public ModeController2(ElementCache elementCache, TransactionServices transactions)
    {
        this.elementCache = elementCache;
        this.transactions = transactions;
    }
}

internal sealed class CurveLengthCalculator : CurveMeasure
{
    public CurveLengthCalculator()
    {
    }
}

internal sealed class ViewSelectionAdapter : ViewSelectionBase
{
    private readonly ViewSelector selector;
    private UIApplication uiApplication;
    private Document document;
    private View activeView;
    private bool isSubscribed;

    [CompilerGenerated]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action<View> viewChanged;

    public ViewSelectionAdapter(ViewSelector selector)
    {
        this.selector = selector;
    }
}

internal sealed class DocumentHolder : DocumentHolderBase
{
    private readonly DocumentSource source;
    private Document document;

    public DocumentHolder(DocumentSource source)
    {
        this.source = source;
    }
}

internal sealed class EmptyProvider : ProviderBase
{
}

internal sealed class EdgeCurveConverter : EdgeConverterBase
{
}

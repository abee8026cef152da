/*
 * Declares Revit add-in types: a view model for a category check-list dialog, and a set of service
 * classes that receive their collaborators through constructors and keep Revit document or
 * application handles in fields. The view model exposes commands and properties that raise change
 * notification for data binding. The remaining shown logic covers a handler that needs two passes
 * before it runs its action, the conversion of a triangle's vertices into Revit points, the set-up
 * of a per-view category colorizer, the grouping of geometry per element id, and a key that treats
 * a pair of points as unordered.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SelectionViewModel : INotifyPropertyChanged
{
    private readonly IElementHighlighter elementHighlighter;

    private readonly ISegmentEditor segmentEditor;

    /// <summary>
    /// Backing list for Items. Assigning this field directly raises no notification, so bound views
    /// only refresh when the Items setter is used.
    /// </summary>
    private System.Collections.Generic.IList<CategoryCheckItem> items;

    /// <summary>
    /// Backing value for WholeCount, which notifies bindings on every set.
    /// </summary>
    private int wholeCount;

    /// <summary>
    /// Backing flag for IsCheckAllActive; the property setter raises the notification, the field
    /// alone does not.
    /// </summary>
    private bool isCheckAllActive;

    /// <summary>
    /// Backing flag for IsCheckNoneActive, notified through the property setter in the same way.
    /// </summary>
    private bool isCheckNoneActive;

    private readonly Document document;

    private readonly UIDocument uiDocument;

    /// <summary>
    /// Raised through OnPropertyChanged by each property setter below, with the property name
    /// decoded from a constant.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    public RelayCommand CheckAllCommand
    {
        get
        {
            // Every read of this property builds a new RelayCommand, so each binding that reads it
            // gets its own command instance wrapping OnCheckAll.
            return new RelayCommand(new Action<object>(OnCheckAll), null);
        }
    }

    public RelayCommand CheckNoneCommand
    {
        get
        {
            // The check-none command is routed to the object-parameter overload of OnDecline, the
            // same method name CancelCommand uses with an IStartable parameter.
            return new RelayCommand(new Action<object>(OnDecline), null);
        }
    }

    public TypedCommand<IStartable> CancelCommand
    {
        get
        {
            // TypedCommand<IStartable> hands the command parameter to OnDecline as an IStartable.
            return new TypedCommand<IStartable>(new Action<IStartable>(OnDecline));
        }
    }

    public TypedCommand<IStartable> OkCommand
    {
        get
        {
            // OkCommand and ApplyCommand both end in OnConfirm: this one through the IStartable
            // overload, ApplyCommand through the object overload.
            return new TypedCommand<IStartable>(new Action<IStartable>(OnConfirm));
        }
    }

    public RelayCommand ApplyCommand
    {
        get
        {
            return new RelayCommand(new Action<object>(OnConfirm), null);
        }
    }

    public string IconUri
    {
        get
        {
            // Builds the icon URI from a decoded prefix, the executing assembly's name and a
            // decoded suffix. AssemblyName.ToString yields the full display name, so the middle
            // part carries more than the simple name.
            return $"{ConstantDecoder.Decode(609424641)}{Assembly.GetExecutingAssembly().GetName()}{ConstantDecoder.Decode(609424679)}";
        }
    }

    public System.Collections.Generic.IList<CategoryCheckItem> Items
    {
        get
        {
            return items;
        }
        set
        {
            items = value;
            // Notification fires on every assignment, even when the same list is assigned again;
            // the decoded name has to match the property name a binding listens for.
            OnPropertyChanged(ConstantDecoder.Decode(609424759));
        }
    }

    public int WholeCount
    {
        get
        {
            return wholeCount;
        }
        set
        {
            wholeCount = value;
            // Same pattern: the value is stored first, then bindings are told, so a listener
            // reading WholeCount sees the new value.
            OnPropertyChanged(ConstantDecoder.Decode(609424747));
        }
    }

    public bool IsCheckAllActive
    {
        get
        {
            return isCheckAllActive;
        }
        set
        {
            isCheckAllActive = value;
            // Raised unconditionally after the store, like the other setters.
            OnPropertyChanged(ConstantDecoder.Decode(609425050));
        }
    }

    public bool IsCheckNoneActive
    {
        get
        {
            return isCheckNoneActive;
        }
        set
        {
            isCheckNoneActive = value;
            // Raised unconditionally after the store, like the other setters.
            OnPropertyChanged(ConstantDecoder.Decode(609425027));
        }
    }
}

internal sealed class SketchPlaneBuilder : IViewOverlay
{
    private readonly ISegmentEditor segmentEditor;

    private Document document;

    /// <summary>
    /// Sketch planes cached per element id, so one plane is kept for each key.
    /// </summary>
    private System.Collections.Generic.Dictionary<ElementId, SketchPlane> sketchPlanes;

    public SketchPlaneBuilder(ISegmentEditor segmentEditor)
    {
        this.segmentEditor = segmentEditor;
    }
}

internal sealed class HookedToolController : IFlagController
{
    private readonly IToolHost toolHost;

    private readonly IToolWindow toolWindow;

    private readonly IToolController toolController;

    private readonly IWindowHost windowHost;

    /// <summary>
    /// Hook managers kept as a list alongside the tool host, window and controller passed in.
    /// </summary>
    private System.Collections.Generic.List<UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.Hooks.HooksEntities.IHookManager> hookManagers;

    private UIApplication uiApplication;

    public HookedToolController(IToolHost toolHost, IToolWindow toolWindow, IToolController toolController, IWindowHost windowHost)
    {
        this.toolHost = toolHost;
        this.toolWindow = toolWindow;
        this.toolController = toolController;
        this.windowHost = windowHost;
    }
}

internal sealed class DocumentHolder : IViewPointTransformer
{
    private Document document;
}

internal sealed class ViewNavigationHandler : IReferenceSelector
{
    private readonly IReferenceProvider referenceProvider;

    /// <summary>
    /// Navigator used next to the reference provider and the selection filter factory.
    /// </summary>
    private readonly UltimateTopographyEditTool.Entities.
        CommonToolsNS.ViewNavigatorNS.IViewNavigator viewNavigator;

    private readonly ISelectionFilterFactory selectionFilterFactory;

    private UIApplication uiApplication;

    private Document document;

    private UIDocument uiDocument;

    public ViewNavigationHandler(IReferenceProvider referenceProvider, UltimateTopographyEditTool.Entities.CommonToolsNS.
    ViewNavigatorNS.IViewNavigator viewNavigator, ISelectionFilterFactory selectionFilterFactory)
    {
        this.referenceProvider = referenceProvider;
        this.viewNavigator = viewNavigator;
        this.selectionFilterFactory = selectionFilterFactory;
    }
}

internal sealed class MeshTransformProcessor : GeometryBase,
    IElementMapper
{
    private readonly IFaceExtractor faceExtractor;

    private readonly IFaceMatcher faceMatcher;

    private readonly UnitConverter unitConverter;

    public MeshTransformProcessor(IFaceExtractor faceExtractor, IFaceMatcher faceMatcher, UnitConverter unitConverter)
    {
        this.faceExtractor = faceExtractor;
        this.faceMatcher = faceMatcher;
        this.unitConverter = unitConverter;
    }
}

internal sealed partial class ExternalEventRunner : IExternalEventHandler,
    IConfigurable
{
    private readonly ExternalCommandHost commandHost;

    private readonly IElementStyler2 elementStyler;

    private ExternalEvent externalEvent;

    /// <summary>
    /// Two-step switch read by Execute: 0 means the next call re-raises the event, 1 means the next
    /// call runs the action. Any other value makes Execute do nothing.
    /// </summary>
    private int state;

    private ColorScheme colorScheme;

    public ExternalEventRunner(ExternalCommandHost commandHost, IElementStyler2 elementStyler)
    {
        this.commandHost = commandHost;
        this.elementStyler = elementStyler;
    }

    public void Execute(UIApplication application)
    {
        // Trace from state 0: the first call sets state to 1 and raises externalEvent again; Revit
        // then calls Execute a second time, which sets state back to 0 and calls RunAction. The
        // action therefore runs only on every second call. Because the state is reset before
        // RunAction, a throw inside RunAction still leaves the runner ready to start a new cycle.
        switch (state)
        {
        case 0:
            state = 1;
            externalEvent.Raise();
            return;
        case 1:
            state = 0;
            RunAction();
            return;
        }
    }

    public string GetName()
    {
        // IExternalEventHandler requires a name for the handler; here it is decoded from a
        // constant.
        return ConstantDecoder.Decode(609445762);
    }
}

internal sealed class DocumentScope : IReferenceResolver
{
    private Document document;
}

internal sealed class CurveShapeBuilder : IDataSource
{
    private readonly ICurveDistanceCalculator distanceCalculator;

    private readonly UltimateTopographyEditTool.Entities.
        CommonToolsNS.InterfaceManagerNS.IInterfaceManager interfaceManager;

    private readonly ISegmentEditor segmentEditor;

    private readonly ElementResolver elementResolver;

    private readonly ISegmentWriter segmentWriter;

    private readonly IVisibilityController visibilityController;

    private readonly IDirectShapeManager directShapeManager;

    private Document document;

    /// <summary>
    /// The DirectShape this builder works on, kept together with its anchors, sample points and
    /// curve.
    /// </summary>
    private DirectShape directShape;

    private System.Collections.Generic.IList<CurveAnchor> anchors;

    /// <summary>
    /// Points held next to the curve; the shown code does not fill them.
    /// </summary>
    private System.Collections.Generic.IList<XYZ> points;

    private Curve curve;

    public CurveShapeBuilder(ICurveDistanceCalculator distanceCalculator, UltimateTopographyEditTool.Entities.CommonToolsNS.
    InterfaceManagerNS.IInterfaceManager interfaceManager, ISegmentEditor segmentEditor, ElementResolver elementResolver,
        ISegmentWriter segmentWriter, IVisibilityController visibilityController, IDirectShapeManager directShapeManager)
    {
        this.distanceCalculator = distanceCalculator;
        this.interfaceManager = interfaceManager;
        this.segmentEditor = segmentEditor;
        this.elementResolver = elementResolver;
        this.segmentWriter = segmentWriter;
        this.visibilityController = visibilityController;
        this.directShapeManager = directShapeManager;
    }
}

internal sealed class UnitsProvider : IUnitFormatter
{
    private Units units;
}

internal sealed partial class TriangleGraphics
{
    /// <summary>
    /// Position of this triangle, stored as given by the caller.
    /// </summary>
    private int index;

    private readonly System.Collections.Generic.List<XYZ> points;

    /// <summary>
    /// Vertex and triangle lists are not filled by the constructor and stay unassigned until other
    /// code sets them.
    /// </summary>
    private System.Collections.Generic.List<VertexPositionColored> vertices;

    private System.Collections.Generic.List<IndexTriangle> triangles;

    private readonly bool isActive;

    public TriangleGraphics(CGALDotNetGeometry.Shapes.Triangle3d triangle, int index, bool isActive)
    {
        // The scope object holds the triangle so that the GetVertex method group can read it
        // inside the LINQ pipeline.
        TriangleScope scope = new TriangleScope();
        scope.triangle = triangle;
        this.isActive = isActive;
        this.index = index;
        // Range(0, 3) yields the indices 0, 1 and 2, so points always holds exactly three XYZ
        // values, in vertex order, each converted from a CGAL Point3d by the shared cache.
        points = Enumerable.Range(0, 3)
            .Select(new Func<int, CGALDotNetGeometry.Numerics.Point3d>(scope.GetVertex))
            .Select(new Func<CGALDotNetGeometry.Numerics.Point3d, XYZ>(PointConversionCache.Instance.ToXYZ))
            .ToList();
    }

    private sealed partial class PointConversionCache
    {
        /// <summary>
        /// Single shared instance, so the conversion delegate does not need a new object for each
        /// triangle.
        /// </summary>
        public static readonly PointConversionCache Instance = new PointConversionCache();
    }

    private sealed partial class TriangleScope
    {
        /// <summary>
        /// Set by the constructor before the vertex selection runs.
        /// </summary>
        public CGALDotNetGeometry.Shapes.Triangle3d triangle;
    }
}

internal sealed partial class ViewCategoryColorizer
{
    private View view;

    private
        System.Collections.Generic.Dictionary<BuiltInCategory, Color>
        categoryColors;

    private
        System.Collections
        .Generic.HashSet<BuiltInCategory>
        categorySet;

    /// <summary>
    /// Buffer lists grouped by point role, created once in the constructor.
    /// </summary>
    private
        System.Collections.Generic
        .Dictionary<PointRole,
            System.Collections.Generic
                .IList<
                    MeshProcessing.Entities.DirectContextVisualisatorNS
                        .MultiCachedBuffer>>
        buffersByRole;

    /// <summary>
    /// Light grey with all three channels at 240, assigned in the constructor.
    /// </summary>
    private Color defaultColor;

    private IColorResolver colorResolver;

    private IWindowHost windowHost;

    private readonly Color baseColor;

    /// <summary>
    /// Starts false in the constructor.
    /// </summary>
    private bool isApplied;

    /// <summary>
    /// Seven built-in categories given by their raw numeric values rather than enum names.
    /// </summary>
    private
        System.Collections.Generic.IList<BuiltInCategory>
        specialCategories =
            new System.Collections.Generic.List<BuiltInCategory>
            {
                (BuiltInCategory)(-2001342),
                (BuiltInCategory)(-2001081),
                (BuiltInCategory)(-2001082),
                (BuiltInCategory)(-2001080),
                (BuiltInCategory)(-2001085),
                (BuiltInCategory)(-2001083),
                (BuiltInCategory)(-2001084)
            };

    public ViewCategoryColorizer(View view)
    {
        // SetView must come first: the next line reads this.view, which is null until a view has
        // been stored.
        SetView(view);
        // Styles are read once and feed both the category set and the colour map, so the two stay
        // built from the same data.
        System.Collections.Generic.IList<CategoryStyle> styles = GetCategoryStyles(this.view);
        categorySet = BuildCategorySet(styles);
        categoryColors = BuildCategoryColors(styles);
        buffersByRole = CreateBuffers();
        defaultColor = new Color((byte)240, (byte)240, (byte)240);
        // Called after the set, map and buffers have been assigned.
        baseColor = GetBaseColor();
        isApplied = false;
    }
}

internal sealed class CurveXYZProcessor : ICurveGrouper
{
    /// <summary>
    /// Builder of curve collections, used together with the R-tree point comparer below.
    /// </summary>
    private readonly CurveCollectionBuilder curveCollectionBuilder;

    private readonly UltimateTopographyEditTool.Entities.
        CommonToolsNS.XYZComparerNS.IRTreeXYZComparer xyzComparer;

    public CurveXYZProcessor(CurveCollectionBuilder curveCollectionBuilder, UltimateTopographyEditTool.Entities.CommonToolsNS.
    XYZComparerNS.IRTreeXYZComparer xyzComparer)
    {
        this.curveCollectionBuilder = curveCollectionBuilder;
        this.xyzComparer = xyzComparer;
    }
}

internal sealed class TopographyConsumer : DataProcessorBase,
    IElementPointExtractor
{
    private readonly ITopographyBinder topographyBinder;

    private readonly IGeometryBuffer geometryBuffer;

    private readonly IPointSampler pointSampler;

    public TopographyConsumer(ITopographyBinder topographyBinder, IGeometryBuffer geometryBuffer, IPointSampler pointSampler)
    {
        this.topographyBinder = topographyBinder;
        this.geometryBuffer = geometryBuffer;
        this.pointSampler = pointSampler;
    }
}

internal sealed class DimensionValues : IThresholdSettings
{
    /// <summary>
    /// Three threshold values stored as doubles.
    /// </summary>
    private double firstThreshold;

    private double secondThreshold;

    private double thirdThreshold;
}

internal sealed partial class ElementGeometryGroup
{
    private readonly ElementId elementId;

    private readonly System.Collections.Generic.IList<GeometryObjectWrapper> geometryObjects;

    public ElementGeometryGroup(System.Linq.IGrouping<ElementId, GeometryReferenceInfo> group, Document document,
        Transform transform)
    {
        // The scope carries the transform, document and owning group into the delegate methods
        // used by the pipeline.
        GroupTransformScope scope = new GroupTransformScope();
        scope.transform = transform;
        scope.document = document;
        scope.owner = this;
        elementId = group.Key;
        // group.ToList() materializes the group once; each entry then becomes a geometry object,
        // is transformed, and is wrapped, giving one wrapper per entry in group order.
        geometryObjects = group.ToList()
            .Select(new Func<GeometryReferenceInfo, GeometryObject>(GeometryFunctionCache.Instance.GetGeometry))
            .Select(new Func<GeometryObject, GeometryObject>(scope.TransformGeometry))
            .Select(new Func<GeometryObject, GeometryObjectWrapper>(scope.CreateWrapper))
            .ToList();
    }

    public ElementGeometryGroup(System.Linq.IGrouping<ElementId, ReferenceBinding> group, Document document,
        Transform transform)
    {
        // Only the key is taken from the binding group.
        elementId = group.Key;
    }

    public ElementGeometryGroup(System.Linq.IGrouping<ElementId, ReferenceBinding> group,
        System.Collections.Generic.IList<GeometryObject> geometries, Transform transform,
        Document document)
    {
        // Here the geometry comes from the geometries argument; the group supplies only the
        // element id.
        TransformGroupScope scope = new TransformGroupScope();
        scope.transform = transform;
        scope.document = document;
        scope.owner = this;
        GroupViewScope viewScope = new GroupViewScope();
        viewScope.context = scope;
        elementId = group.Key;
        // The element is looked up through GetId() after elementId is stored. If that element is
        // not a View, the cast yields null and the wrappers receive a null view.
        viewScope.view = viewScope.context.document.GetElement(GetId()) as View;
        // Each supplied geometry is transformed, then wrapped with the view found above, one
        // wrapper per input object, in input order.
        geometryObjects = geometries
            .Select(new Func<GeometryObject, GeometryObject>(viewScope.context.TransformGeometry))
            .Select(new Func<GeometryObject, GeometryObjectWrapper>(viewScope.CreateWrapper))
            .ToList();
    }

    private sealed partial class TransformGroupScope
    {
        public ElementGeometryGroup owner;

        public Transform transform;

        public Document document;
    }

    private sealed partial class GeometryFunctionCache
    {
        /// <summary>
        /// Shared instance whose GetGeometry method maps a reference record to its geometry object.
        /// </summary>
        public static readonly GeometryFunctionCache Instance = new GeometryFunctionCache();
    }

    private sealed partial class GroupTransformScope
    {
        public ElementGeometryGroup owner;

        public Transform transform;

        public Document document;
    }

    private sealed partial class GroupViewScope
    {
        /// <summary>
        /// Looked-up view, shared by every wrapper built in that constructor.
        /// </summary>
        public View view;

        public TransformGroupScope context;
    }
}

internal sealed class EmptyProcessor : IFlagProvider
{
}

internal sealed class GeometryObjectWrapper
{
    private readonly Document document;

    private readonly GeometryObject geometryObject;

    private readonly View view;

    /// <summary>
    /// Starts as InvalidElementId, meaning no DirectShape id is recorded for this wrapper.
    /// </summary>
    private ElementId directShapeId = ElementId.InvalidElementId;

    public GeometryObjectWrapper(Document document, GeometryObject geometryObject, View view)
    {
        this.document = document;
        this.geometryObject = geometryObject;
        this.view = view;
    }
}

internal sealed class LineSegmentProcessor : ILineMerger
{
    private readonly IRTreeIndexer rtreeIndexer;

    private Document document;

    public LineSegmentProcessor(IRTreeIndexer rtreeIndexer)
    {
        this.rtreeIndexer = rtreeIndexer;
    }
}

internal sealed class NullTopographyTool : IRunnable
{
}

internal sealed class TolerancePointComparer : IPointSampler
{
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer xyzComparer;

    /// <summary>
    /// Tolerance value held next to the R-tree comparer.
    /// </summary>
    private double tolerance;

    public TolerancePointComparer(UltimateTopographyEditTool.Entities.CommonToolsNS.
    XYZComparerNS.IRTreeXYZComparer xyzComparer)
    {
        this.xyzComparer = xyzComparer;
    }
}

internal sealed class EmptyAdapter : ISchemaProvider
{
}

internal sealed class LineIndexer : ICurveFilter
{
    private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.
        XYZComparerNS.IRTreeXYZComparer xyzComparer;

    private readonly IRTreeIndexer rtreeIndexer;

    public LineIndexer(UltimateTopographyEditTool.Entities.CommonToolsNS.
    XYZComparerNS.IRTreeXYZComparer xyzComparer, IRTreeIndexer rtreeIndexer)
    {
        this.xyzComparer = xyzComparer;
        this.rtreeIndexer = rtreeIndexer;
    }
}

internal sealed class ExtensibleStorageReader : IElementRelation
{
    /// <summary>
    /// Extensible-storage entities held as a list.
    /// </summary>
    private System.Collections.Generic.
        List<Entity> entities;
}

internal sealed partial class CurveTopologyBuilder : ILineGenerator
{
    private readonly IRTreeIndexer rtreeIndexer;

    private readonly IItemSink itemSink;

    private readonly IFaceAnalyzer faceAnalyzer;

    private Document document;

    public CurveTopologyBuilder(IRTreeIndexer rtreeIndexer, IItemSink itemSink, IFaceAnalyzer faceAnalyzer)
    {
        this.rtreeIndexer = rtreeIndexer;
        this.itemSink = itemSink;
        this.faceAnalyzer = faceAnalyzer;
    }

    private sealed partial class PointPairKey
    {
        /// <summary>
        /// Unordered pair of points: the equality and hash below treat start/end and end/start as
        /// the same key.
        /// </summary>
        private XYZ startPoint;

        private XYZ endPoint;

        public PointPairKey(XYZ start, XYZ end)
        {
            StartPoint(start);
            EndPoint(end);
        }

        public override int GetHashCode()
        {
            // Only the X coordinates count, each truncated toward zero. Example: start X 1.7 and
            // end X 3.2 give 1 + 3 = 4, and the swapped pair gives the same 4, as the symmetric
            // Equals requires. Points that differ only in Y or Z share a hash.
            return (int)StartPoint().X + (int)EndPoint().X;
        }

        public override bool Equals(object obj)
        {
            PointPairKey other = obj as PointPairKey;
            // Null or a different type is never equal.
            if (other == null)
            {
                return false;
            }

            // Equal when both ends match in the same order or in reverse, so the segment A to B
            // matches B to A; each point comparison goes through XYZ.Equals.
            return other.StartPoint().Equals((object)StartPoint()) && other.EndPoint().Equals((object)EndPoint()) ||
                   other.StartPoint().Equals((object)EndPoint()) && other.EndPoint().Equals((object)StartPoint());
        }
    }
}

internal sealed class EdgeCurveConverter : ICurveExtractor
{
}

internal sealed class ReferenceBinding
{
    private readonly Reference reference;

    private readonly View view;

    private readonly Reference secondaryReference;

    /// <summary>
    /// Holds the main reference, its view and a second reference exactly as passed in.
    /// </summary>
    public ReferenceBinding(Reference reference, View view, Reference secondaryReference)
    {
        this.reference = reference;
        this.view = view;
        this.secondaryReference = secondaryReference;
    }
}

internal static class AsyncHelpers
{
}

internal sealed class SelectionToolHandler : IAppLauncher
{
    private readonly IToolHost toolHost;

    private readonly ISettingsValues settingsValues;

    private readonly ISegmentEditor segmentEditor;

    private readonly EventService eventService;

    private readonly ISketchEditor sketchEditor;

    private readonly ElementCache elementCache;

    private readonly ISelectionFilterFactory selectionFilterFactory;

    private UIApplication uiApplication;

    private Selection selection;

    private Document document;

    /// <summary>
    /// Stores the seven collaborators; the application, selection and document fields are not set
    /// here.
    /// </summary>
    public SelectionToolHandler(IToolHost toolHost, ISettingsValues settingsValues, ISegmentEditor segmentEditor,
        EventService eventService, ISketchEditor sketchEditor, ElementCache elementCache,
        ISelectionFilterFactory selectionFilterFactory)
    {
        this.toolHost = toolHost;
        this.settingsValues = settingsValues;
        this.segmentEditor = segmentEditor;
        this.eventService = eventService;
        this.sketchEditor = sketchEditor;
        this.elementCache = elementCache;
        this.selectionFilterFactory = selectionFilterFactory;
    }
}

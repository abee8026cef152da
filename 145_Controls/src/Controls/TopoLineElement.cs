/*
 * Revit-side parts of a topography editing tool: classes that receive their services through
 * constructors for border collection, mesh building, face grouping, crease editing and selection
 * workflows, and selection filters that decide what the user can pick. CurveEndpointKey compares
 * two values without regard to their order and hashes them so that equal keys collide. Each
 * TopoLineElement constructor reduces its input (a Line, two points or a slab crease) to one call
 * of kgv with the document and two end points. Most service classes leave their document and
 * selection fields unset in the constructor. A WPF converter turns a MultiLangKey converter
 * parameter into resolved text.
 */
using UltimateTopographyEditTool.GlobalNS;
#pragma warning disable 1591
#pragma warning disable 0108

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Controls;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;

/// <summary>
/// Bundles a picked reference with its geometry object and owning element id.
/// </summary>
internal sealed class GeometryReferenceInfo {
  private readonly Reference reference;
  private readonly GeometryObject geometryObject;
  private readonly ElementId graphicsStyleId;
  private readonly ElementId elementId;

  public GeometryReferenceInfo(Reference reference, GeometryObject geometryObject, ElementId elementId) {
    this.reference = reference;
    this.geometryObject = geometryObject;
    // GraphicsStyleId is read once, here, so geometryObject must not be null, and the stored id is
    // the value at construction time.
    this.graphicsStyleId = geometryObject.GraphicsStyleId;
    this.elementId = elementId;
  }
}

/// <summary>
/// Receives eight collaborators; the constructor leaves document null.
/// </summary>
internal sealed class TopographyBorderCollector : ITopographyEditor {
  private readonly IFaceAnalyzer faceAnalyzer;
  private readonly IFaceProvider2 faceProvider;
  private readonly IMeshFromCurves meshFromCurves;
  private readonly BorderCollector borderCollector;
  private readonly ITopoBordersAnalyser topoBordersAnalyser;
  private readonly IIntersectionFinder2 intersectionFinder;
  private readonly IRTreeXYZComparer xyzComparer;
  private readonly ICurveSimplifier curveSimplifier;
  private Document document;

  public TopographyBorderCollector(
      IFaceAnalyzer faceAnalyzer,
      IFaceProvider2 faceProvider,
      IMeshFromCurves meshFromCurves,
      BorderCollector borderCollector,
      ITopoBordersAnalyser topoBordersAnalyser,
      IIntersectionFinder2 intersectionFinder,
      IRTreeXYZComparer xyzComparer,
      ICurveSimplifier curveSimplifier) {
    this.faceAnalyzer = faceAnalyzer;
    this.faceProvider = faceProvider;
    this.meshFromCurves = meshFromCurves;
    this.borderCollector = borderCollector;
    this.topoBordersAnalyser = topoBordersAnalyser;
    this.intersectionFinder = intersectionFinder;
    this.xyzComparer = xyzComparer;
    this.curveSimplifier = curveSimplifier;
  }
}

/// <summary>
/// Has no dependencies; document starts as null.
/// </summary>
internal sealed class ViewFilterService : IElementPairLinker {
  private Document document;

  public ViewFilterService() {
  }
}

/// <summary>
/// Has no fields and an empty constructor, so instances carry no state; EmptyTopoHandler,
/// TopoViewProcessor and EmptyTopoHelper below follow the same pattern.
/// </summary>
internal sealed class DefaultTopoTool : IOptionsReceiver {
  public DefaultTopoTool() {
  }
}

/// <summary>
/// Groups the command, data processing, selection filter and settings services that the
/// IElementPointExtractor work draws on.
/// </summary>
internal sealed class TopoCommandContext : IElementPointExtractor {
  private readonly CommandService commandService;
  private readonly DataProcessorBase dataProcessor;
  private readonly ISelectionFilterFactory selectionFilterFactory;
  private readonly SettingsService settingsService;

  public TopoCommandContext(
      CommandService commandService,
      DataProcessorBase dataProcessor,
      ISelectionFilterFactory selectionFilterFactory,
      SettingsService settingsService) {
    this.commandService = commandService;
    this.dataProcessor = dataProcessor;
    this.selectionFilterFactory = selectionFilterFactory;
    this.settingsService = settingsService;
  }
}

internal sealed partial class CurveEndpointKey {
  private readonly Curve curve;
  private readonly uint startIndex;
  private readonly uint endIndex;

  /// <summary>
  /// Equals and GetHashCode go through ncw and kgh, not through these fields directly.
  /// </summary>
  public CurveEndpointKey(Curve curve, uint startIndex, uint endIndex) {
    this.curve = curve;
    this.startIndex = startIndex;
    this.endIndex = endIndex;
  }

  /// <summary>
  /// Two keys are equal when their (ncw, kgh) pairs match in the same or swapped order. For
  /// example, (3, 5) against (5, 3) fails the first test, then finds 3 equal to 3 and returns
  /// whether 5 equals 5, which is true. (3, 5) against (3, 6) fails because 3 is not 6.
  /// </summary>
  public override bool Equals(object obj) {
    CurveEndpointKey other = obj as CurveEndpointKey;
    // Null and objects of other types are never equal to a key.
    if (other == null) {
      return false;
    }
    if (!ncw().Equals(other.ncw()) || !kgh().Equals(other.kgh())) {
      if (ncw().Equals(other.kgh())) {
        return kgh().Equals(other.ncw());
      }
      return false;
    }
    return true;
  }

  /// <summary>
  /// Multiplication does not depend on order, so swapped pairs hash the same and the hash agrees
  /// with Equals: (3, 5) and (5, 3) both give 15.
  /// </summary>
  public override int GetHashCode() {
    return (int)(ncw() * kgh());
  }
}

internal sealed partial class TopoLineElement : IPanelState {
  /// <summary>
  /// Set only by the point-based constructor; the other two leave it null.
  /// </summary>
  private ElementId sourceElementId;
  private IDirectShapeManager directShapeManager;
  private Line line;
  private IInterfaceManager interfaceManager;
  private Document document;
  private Curve curve;
  private XYZ startPoint;
  private XYZ endPoint;
  private RTree.Rectangle boundingRectangle;
  private bool isHighlighted;
  private Line previewLine;

  /// <summary>
  /// Uses the line's start (index 0) and end (index 1) as the two points; there is no source
  /// element id.
  /// </summary>
  public TopoLineElement(Document document, Line line, int id) {
    Id = id;
    kgv(document, line.GetEndPoint(0), line.GetEndPoint(1));
  }

  /// <summary>
  /// Same as the Line constructor, but also records which element the segment came from.
  /// </summary>
  public TopoLineElement(Document document, XYZ startPoint, XYZ endPoint, int id, ElementId sourceElementId) {
    Id = id;
    this.sourceElementId = sourceElementId;
    kgv(document, startPoint, endPoint);
  }

  /// <summary>
  /// Reads the crease's end vertices. The crease needs at least two of them: points[0] and
  /// points[1] are used, any others are ignored, and fewer than two makes the list indexer throw.
  /// </summary>
  public TopoLineElement(Document document, SlabShapeCrease crease) {
    List<XYZ> points = crease.EndPoints
        .Cast<SlabShapeVertex>()
        .Select(vertex => vertex.Position)
        .ToList();
    // The id comes from the kgv overload that takes a crease, not from a parameter.
    Id = kgv(crease);
    kgv(document, points[0], points[1]);
  }

  /// <summary>
  /// Each constructor assigns Id. The setter is private, so only this class can change it.
  /// </summary>
  public int? Id { get; private set; }

  /// <summary>
  /// None of the constructors set this; it stays false until code in this class assigns it.
  /// </summary>
  public bool IsValid { get; private set; }

  /// <summary>
  /// A fixed kind, so consumers of IPanelState can tell a line apart from a GraphicOverrideElement,
  /// which reports OverridableElement.
  /// </summary>
  public SelectedElementKind Type {
    get {
      return SelectedElementKind.Line;
    }
  }
}

internal sealed class EmptyTopoHandler : ICurveSimplifier {
  public EmptyTopoHandler() {
  }
}

internal sealed class TopoViewProcessor : IElementJoiner {
  public TopoViewProcessor() {
  }
}

/// <summary>
/// Receives nine collaborators; the constructor leaves document null.
/// </summary>
internal sealed class TopoCreationCommand : IDocumentHandler {
  private readonly ISegmentEditor segmentEditor;
  private readonly IInterfaceManager interfaceManager;
  private readonly ISketchEditor sketchEditor;
  private readonly IWindowHost windowHost;
  private readonly IOeResolver oeResolver;
  private readonly IResultProvider2 resultProvider;
  private readonly IRunnable runnable;
  private readonly ElementCache elementCache;
  private readonly IElementConsistencyChecker consistencyChecker;
  private Document document;

  public TopoCreationCommand(
      ISegmentEditor segmentEditor,
      IInterfaceManager interfaceManager,
      ISketchEditor sketchEditor,
      IWindowHost windowHost,
      IOeResolver oeResolver,
      IResultProvider2 resultProvider,
      IRunnable runnable,
      ElementCache elementCache,
      IElementConsistencyChecker consistencyChecker) {
    this.segmentEditor = segmentEditor;
    this.interfaceManager = interfaceManager;
    this.sketchEditor = sketchEditor;
    this.windowHost = windowHost;
    this.oeResolver = oeResolver;
    this.resultProvider = resultProvider;
    this.runnable = runnable;
    this.elementCache = elementCache;
    this.consistencyChecker = consistencyChecker;
  }
}

internal sealed class GraphicOverrideElement : IPanelState {
  /// <summary>
  /// Keyed by element id, so each element keeps at most one graphics override entry.
  /// </summary>
  private Dictionary<ElementId, OverrideGraphicSettings> originalOverrides;
  private IList<CurveAnchor> anchors;
  private readonly IList<Curve> curves;
  private readonly ISegmentWriter segmentWriter;
  private bool isHighlighted;
  private readonly Reference reference;

  public SelectedElementKind Type {
    get {
      return SelectedElementKind.OverridableElement;
    }
  }
}

/// <summary>
/// Pairs a parameter solver with a mesh builder to implement IMeshFromCurves.
/// </summary>
internal sealed class FloorMeshBuilder : IMeshFromCurves {
  private readonly IParameterSolver parameterSolver;
  private readonly IMeshBuilder meshBuilder;

  public FloorMeshBuilder(IParameterSolver parameterSolver, IMeshBuilder meshBuilder) {
    this.parameterSolver = parameterSolver;
    this.meshBuilder = meshBuilder;
  }
}

internal sealed class FaceGroupingProcessor : IFaceProvider {
  private readonly IFaceExtractor faceExtractor;
  private readonly IFaceGrouper faceGrouper;
  /// <summary>
  /// Each reference maps to a list of face groups, one inner list per group.
  /// </summary>
  private Dictionary<Reference, IList<List<Face>>> facesByReference;
  private Document document;

  public FaceGroupingProcessor(IFaceExtractor faceExtractor, IFaceGrouper faceGrouper) {
    this.faceExtractor = faceExtractor;
    this.faceGrouper = faceGrouper;
  }
}

/// <summary>
/// Receives eleven collaborators; uiDocument, document and selectedElementIds are not set by the
/// constructor.
/// </summary>
internal sealed class TopoSelectionWorkflow : IStateQuery {
  private readonly EventService eventService;
  private readonly IToolHost toolHost;
  private readonly ISelectionFilterFactory selectionFilterFactory;
  private readonly IPointManager pointManager;
  private readonly IFilterMatcher filterMatcher;
  private readonly ISettingsValues settingsValues;
  private readonly ISegmentEditor segmentEditor;
  private readonly ISketchEditor sketchEditor;
  private readonly ElementCache elementCache;
  private readonly IActionBinder actionBinder;
  private readonly IVisibilityController visibilityController;
  private UIDocument uiDocument;
  private Document document;
  private IList<ElementId> selectedElementIds;

  public TopoSelectionWorkflow(
      EventService eventService,
      IToolHost toolHost,
      ISelectionFilterFactory selectionFilterFactory,
      IPointManager pointManager,
      IFilterMatcher filterMatcher,
      ISettingsValues settingsValues,
      ISegmentEditor segmentEditor,
      ISketchEditor sketchEditor,
      ElementCache elementCache,
      IActionBinder actionBinder,
      IVisibilityController visibilityController) {
    this.eventService = eventService;
    this.toolHost = toolHost;
    this.selectionFilterFactory = selectionFilterFactory;
    this.pointManager = pointManager;
    this.filterMatcher = filterMatcher;
    this.settingsValues = settingsValues;
    this.segmentEditor = segmentEditor;
    this.sketchEditor = sketchEditor;
    this.elementCache = elementCache;
    this.actionBinder = actionBinder;
    this.visibilityController = visibilityController;
  }
}

/// <summary>
/// The constructor sets only the two services; document, settingsRecord and the source and target
/// element ids stay null until assigned elsewhere in this class.
/// </summary>
internal sealed class CompoundLayerProcessor : IElementProcessor {
  private readonly ISegmentEditor segmentEditor;
  private readonly LayerService layerService;
  private Document document;
  private ElementSettingsRecord settingsRecord;
  private ElementId sourceElementId;
  private ElementId targetElementId;

  public CompoundLayerProcessor(ISegmentEditor segmentEditor, LayerService layerService) {
    this.segmentEditor = segmentEditor;
    this.layerService = layerService;
  }
}

/// <summary>
/// document and selection are not set by the constructor.
/// </summary>
internal sealed class ElementSelectionTool : IElementIdSource {
  private readonly ISelectionFilterFactory selectionFilterFactory;
  private Document document;
  private Selection selection;

  public ElementSelectionTool(ISelectionFilterFactory selectionFilterFactory) {
    this.selectionFilterFactory = selectionFilterFactory;
  }
}

internal sealed partial class TopoSelectionFilter : ISelectionFilter {
  private readonly Document document;
  private readonly IPositionSetter positionSetter;
  private XYZ lastPoint;
  private readonly UIDocument uiDocument;
  private readonly ElementFilter elementFilter;
  private readonly IPointDragHandler pointDragHandler;

  /// <summary>
  /// If the drag handler's check returns true, the same call is made again. Either way, the result
  /// depends only on elementFilter.PassesFilter.
  /// </summary>
  public bool AllowElement(Element element) {
    if (pointDragHandler.__n3c12f3c149e9ff86845b83da()) {
      pointDragHandler.__n3c12f3c149e9ff86845b83da();
    }
    return elementFilter.PassesFilter(element);
  }

  /// <summary>
  /// Hands the picked point to kmt and accepts every reference, so only AllowElement can reject a
  /// pick.
  /// </summary>
  public bool AllowReference(Reference reference, XYZ position) {
    kmt(reference.GlobalPoint);
    return true;
  }
}

/// <summary>
/// Receives nine collaborators on top of EditCommandBase; document and uiApplication are not set by
/// the constructor.
/// </summary>
internal sealed class TopoEditHandler : EditCommandBase, IElementCreator {
  private readonly ITopographyEditor topographyEditor;
  private readonly ITopographyConverter topographyConverter;
  private readonly IElementCurveGenerator elementCurveGenerator;
  private readonly IPointSampler pointSampler;
  private readonly IGeometryBuffer geometryBuffer;
  private readonly ITopographyBinder topographyBinder;
  private readonly SketchService sketchService;
  private readonly IElementLineUpdater elementLineUpdater;
  private readonly IAdditionalCreasesStorage additionalCreasesStorage;
  private Document document;
  private UIApplication uiApplication;

  public TopoEditHandler(
      ITopographyEditor topographyEditor,
      ITopographyConverter topographyConverter,
      IElementCurveGenerator elementCurveGenerator,
      IPointSampler pointSampler,
      IGeometryBuffer geometryBuffer,
      ITopographyBinder topographyBinder,
      SketchService sketchService,
      IElementLineUpdater elementLineUpdater,
      IAdditionalCreasesStorage additionalCreasesStorage) {
    this.topographyEditor = topographyEditor;
    this.topographyConverter = topographyConverter;
    this.elementCurveGenerator = elementCurveGenerator;
    this.pointSampler = pointSampler;
    this.geometryBuffer = geometryBuffer;
    this.topographyBinder = topographyBinder;
    this.sketchService = sketchService;
    this.elementLineUpdater = elementLineUpdater;
    this.additionalCreasesStorage = additionalCreasesStorage;
  }
}

/// <summary>
/// Receives six collaborators; document is not set by the constructor.
/// </summary>
internal sealed class CreaseTopoProcessor : ITopoEditor {
  private readonly ICurveElementLoader curveElementLoader;
  private readonly ISurfaceProvider surfaceProvider;
  private readonly IPointSampler pointSampler;
  private readonly IGeometryBuffer geometryBuffer;
  private readonly IElementLineUpdater elementLineUpdater;
  private readonly IAdditionalCreasesStorage additionalCreasesStorage;
  private Document document;

  public CreaseTopoProcessor(
      ICurveElementLoader curveElementLoader,
      ISurfaceProvider surfaceProvider,
      IPointSampler pointSampler,
      IGeometryBuffer geometryBuffer,
      IElementLineUpdater elementLineUpdater,
      IAdditionalCreasesStorage additionalCreasesStorage) {
    this.curveElementLoader = curveElementLoader;
    this.surfaceProvider = surfaceProvider;
    this.pointSampler = pointSampler;
    this.geometryBuffer = geometryBuffer;
    this.elementLineUpdater = elementLineUpdater;
    this.additionalCreasesStorage = additionalCreasesStorage;
  }
}

internal sealed class EmptyTopoHelper : IDataStore {
  public EmptyTopoHelper() {
  }
}

internal sealed class TopoElementFilterProvider : ISelectionFilterFactory {
  private readonly ILabelProvider labelProvider;
  private readonly ElementFilter markerFilter;
  /// <summary>
  /// With the inverted flag set to true, this filter passes every element outside the camera,
  /// section box and volume-of-interest categories.
  /// </summary>
  private ElementFilter excludedCategoriesFilter = new ElementMulticategoryFilter(
      new List<BuiltInCategory> {
        BuiltInCategory.OST_Cameras,
        BuiltInCategory.OST_SectionBox,
        BuiltInCategory.OST_VolumeOfInterest
      },
      true);
  /// <summary>
  /// Seven view types: section, area plan, ceiling plan, engineering plan, floor plan, 3D and
  /// detail.
  /// </summary>
  private IList<ViewType> supportedViewTypes = new List<ViewType> {
    ViewType.Section,
    ViewType.AreaPlan,
    ViewType.CeilingPlan,
    ViewType.EngineeringPlan,
    ViewType.FloorPlan,
    ViewType.ThreeD,
    ViewType.Detail
  };

  public TopoElementFilterProvider(IElementMarker elementMarker, ILabelProvider labelProvider) {
    this.labelProvider = labelProvider;
    // Passes only elements that carry extensible storage for the marker's schema Guid.
    this.markerFilter = new ExtensibleStorageFilter(elementMarker.Guid);
  }
}

internal sealed partial class ElementCategorySelectionFilter : ISelectionFilter {
  private readonly ElementId ignoredElementId;
  private System.Drawing.Point lastCursorPosition;
  private readonly ElementCategoryFilter categoryFilter;
  private readonly UIDocument uiDocument;
  private readonly ISelectionFilterFactory selectionFilterFactory;
  private readonly ITopoElementWrapper topoElementWrapper;
  private readonly IViewPointResolver viewPointResolver;
  private DirectShape directShape;
  private readonly IElementMarker elementMarker;
  private readonly IPointDragHandler pointDragHandler;
  private readonly IToolController toolController;

  /// <summary>
  /// Checks run in order, and the first rejection wins: the drag handler is polled, then kot() must
  /// be true, then the element must not match the id from ApplicationHost.mfl. The point base kind
  /// then picks the final test: kot(element) for Relative, kou(element) for any other kind.
  /// </summary>
  public bool AllowElement(Element element) {
    if (pointDragHandler.__n3c12f3c149e9ff86845b83da()) {
      pointDragHandler.__n3c12f3c149e9ff86845b83da();
    }
    if (!kot()) {
      return false;
    }
    if (ApplicationHost.mfl().__n630846566e9767e46dd9f16f().Equals(element.Id)) {
      return false;
    }
    if (ApplicationHost.mfk().__nddcae249a5c1e37e9df1e9d7() == PointBaseKind.Relative) {
      return kot(element);
    }
    return kou(element);
  }

  /// <summary>
  /// Passes the pick position itself, not the reference's GlobalPoint, to kot, and accepts every
  /// reference.
  /// </summary>
  public bool AllowReference(Reference reference, XYZ position) {
    kot(position);
    return true;
  }
}

internal sealed partial class LinkInstanceSelectionFilter : ISelectionFilter {
  private readonly Document document;

  public LinkInstanceSelectionFilter(Document document) {
    this.document = document;
  }

  /// <summary>
  /// Only link instances and import instances can be picked as elements.
  /// </summary>
  public bool AllowElement(Element element) {
    return element is RevitLinkInstance || element is ImportInstance;
  }

  /// <summary>
  /// Looks up the referenced element in this filter's document. Import instances are accepted at
  /// once, link instances are decided by koz using the reference, and anything else, including a
  /// null lookup, is rejected.
  /// </summary>
  public bool AllowReference(Reference reference, XYZ position) {
    Element element = document.GetElement(reference);
    if (element is ImportInstance) {
      return true;
    }
    if (element is RevitLinkInstance linkInstance) {
      return koz(linkInstance, reference);
    }
    return false;
  }
}

namespace Controls {
  internal sealed class MultiLangKeyConverter : global::System.Windows.Data.IValueConverter {
    private readonly ITextResolver textResolver;
    /// <summary>
    /// Ignores the bound value and takes the key from the converter parameter. A null parameter or
    /// one that is not a MultiLangKey yields null; otherwise the resolver's text is returned.
    /// </summary>
    public object Convert(
        object value,
        global::System.Type targetType,
        object parameter,
        global::System.Globalization.CultureInfo culture) {
      if ((parameter == null)) {
        return null;
      }
      global::UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLangKey key;
      if ((parameter is global::UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLangKey)) {
        key = ((global::UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLangKey)(parameter));
      }
      else {
        return null;
      }
      return this.textResolver.ResolveText(key);
    }
    /// <summary>
    /// Always throws, so this converter supports only one-way bindings.
    /// </summary>
    public object ConvertBack(
        object value,
        global::System.Type targetType,
        object parameter,
        global::System.Globalization.CultureInfo culture) {
      throw new global::System.NotSupportedException();
    }
  }
}
#pragma warning restore 1591

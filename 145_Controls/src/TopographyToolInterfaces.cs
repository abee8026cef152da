/*
 * Declares the internal contracts the topography editing tool uses inside Revit. They cover
 * display of a triangulated mesh in a view, R-tree spatial indexing of curves, points and
 * triangles, building and editing Toposolid and TopographySurface elements, transactions,
 * settings, windows and application lifecycle hooks. No member has a body, so no shared state or
 * call order is enforced here. The contracts are joined only through the types they pass between
 * them, such as ITopoElementWrapper, BoundaryLoop, SlopeSettings, SegmentItem and Revit Document,
 * Element and XYZ values.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Contract for a view-bound mesh display. Callers push a ConstrainedDelaunayTriangulation,
/// per-point samples, a PointRole, an analysis type and an EnvRangeSchema, and read back the
/// MultiCachedBuffer list for a given Revit View. Initialize takes the UIApplication and Reset
/// takes nothing, so any state that must survive between them lives in the implementation.
/// </summary>
internal interface IViewMeshController
{
    void Initialize(UIApplication uiApplication);
    void Reset();
    void SetTriangulation(MeshProcessing.CGAL.ConstrainedDelaunayTriangulation cdt);
    System.Collections.Generic.IList<MeshProcessing.Entities.DirectContextVisualisatorNS.MultiCachedBuffer> GetViewBuffers(Autodesk.Revit.DB.View view);
    /// <summary>
    /// The triangulation and the PointSample list arrive as separate arguments. The signature does
    /// not tie their lengths or order together, so caller and implementer must agree on how samples
    /// line up with points.
    /// </summary>
    void SetTriangulationPoints(MeshProcessing.CGAL.ConstrainedDelaunayTriangulation toAdd, System.Collections.Generic.IList<PointSample> colors);
    void SetVisible(bool doObserve);
    void ApplyDisplayOptions(PointRole shapesCompiler);
    /// <summary>
    /// Takes the same PointRole as ApplyDisplayOptions plus a bool named forceUpdate; the
    /// one-argument form has no way to pass that flag.
    /// </summary>
    void ApplyDisplayOptionsWithFlag(PointRole scheme, bool forceUpdate);
    void SetElement(Autodesk.Revit.DB.ElementId viewId);
    void SetAnalysisType(ColorAnalyseCommonSchemas.Misc.AnalysType type);
    void SetRangeSchema(ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel.EnvRangeSchema range);
    /// <summary>
    /// SubscribePoints and UnsubscribePoints take the same Action over a list of XYZ, so a
    /// subscriber keeps the delegate it passed in order to hand it back when detaching.
    /// </summary>
    void SubscribePoints(System.Action<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>> execute);
    void UnsubscribePoints(System.Action<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>> execute);
}

/// <summary>
/// Produces a list of nullable doubles from a point list and a curve list. The nullable element
/// type lets an entry be absent without reserving a sentinel number such as zero.
/// </summary>
internal interface IParameterSolver
{
    System.Collections.Generic.IList<double?> SolveParameters(
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}

/// <summary>
/// Builds RTree.Rectangle bounds for Revit curves, points, mesh triangles, CGAL Triangle3d shapes,
/// UV polylines and UvBounds. It also builds whole RTree instances over curves, XYZ points,
/// TopoLineElement and SlabShapeVertex. BuildCurvesBox and BuildCurveTree are overloaded across
/// these types, and the compiler picks the overload by the element type of the list passed.
/// </summary>
internal interface IRTreeIndexer
{
    /// <summary>
    /// The tolerance here is nullable, while GetCurveBox requires a plain double. Only this method
    /// lets a caller pass no tolerance at all.
    /// </summary>
    RTree.Rectangle BuildCurveBox(Autodesk.Revit.DB.Curve curve, double? toleranceParam1);
    RTree.Rectangle BuildCurvesBox(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> line);
    RTree.Rectangle BuildPointBox(Autodesk.Revit.DB.XYZ point, double toleranceParam1);
    RTree.Rectangle BuildTriangleBox(Autodesk.Revit.DB.MeshTriangle triangle);
    RTree.Rectangle BuildShapeBox(CGALDotNetGeometry.Shapes.Triangle3d triangle);
    RTree.Rectangle BuildCurvesBox(System.Collections.Generic.IList<Autodesk.Revit.DB.UV> line);
    RTree.Rectangle BuildDirectionBox(UvBounds bounds);
    /// <summary>
    /// Overload for Revit curves. The BuildCurveTree overload further down takes SlabShapeVertex
    /// items with the same tolerance argument and returns a tree of that type.
    /// </summary>
    RTree.RTree<Autodesk.Revit.DB.Curve> BuildCurveTree(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, double toleranceParam1);
    /// <summary>
    /// GetPointTree and GetCurveTree take the same list-plus-tolerance inputs as the Build methods.
    /// The signatures alone do not show whether a Get call reuses an earlier tree or builds a new
    /// one.
    /// </summary>
    RTree.RTree<Autodesk.Revit.DB.XYZ> GetPointTree(
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points,
        double toleranceParam1);
    RTree.RTree<Autodesk.Revit.DB.Curve> GetCurveTree(
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves,
        double toleranceParam1);
    RTree.Rectangle GetPointBox(Autodesk.Revit.DB.XYZ point, double toleranceParam1);
    RTree.Rectangle GetCurveBox(Autodesk.Revit.DB.Curve curve, double toleranceParam1);
    /// <summary>
    /// Unlike the other two BuildCurvesBox overloads, which return a single Rectangle, this one
    /// returns a whole RTree keyed by TopoLineElement.
    /// </summary>
    RTree.RTree<TopoLineElement> BuildCurvesBox(
        System.Collections.Generic.IList<TopoLineElement> lines);
    RTree.RTree<Autodesk.Revit.DB.SlabShapeVertex> BuildCurveTree(
        System.Collections.Generic.IList<Autodesk.Revit.DB.SlabShapeVertex> vertices,
        double toleranceParam1);
}

/// <summary>
/// Returns strings in three ways: keyed by a text value, with no key, or keyed by a DisplayState
/// value.
/// </summary>
internal interface ILabelProvider
{
    string GetLabel(string text);
    string GetDefaultLabel();
    string GetLabelFor(DisplayState numeric);
}

/// <summary>
/// Receives either a wrapped topo element or a pair of ElementIds. ClearSelection takes no
/// arguments, so it drops whatever the handler collected from earlier calls.
/// </summary>
internal interface IElementPairHandler
{
    void HandleSelection(ITopoElementWrapper element);
    void HandleElementPair(Autodesk.Revit.DB.ElementId first, Autodesk.Revit.DB.ElementId second);
    void ClearSelection();
}

internal interface IResultProvider
{
    ResultSet GetResult();
}

/// <summary>
/// All four methods share the signature Element to IList of XYZ and differ only by name. Which
/// point set each one yields is decided entirely by the implementation.
/// </summary>
internal interface IElementPointExtractor
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetElementPoints(Autodesk.Revit.DB.Element element);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetElementOutline(Autodesk.Revit.DB.Element element);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetElementVertices(Autodesk.Revit.DB.Element element);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetElementCorners(Autodesk.Revit.DB.Element element);
}

/// <summary>
/// Pairs a parameterless entry point with a Document-scoped one, the same shape IDocumentTask uses.
/// </summary>
internal interface IDocumentInitializer
{
    void Initialize();
    void InitializeForDocument(Autodesk.Revit.DB.Document document);
}

/// <summary>
/// Two overloads share one name and are picked by the first list's element type. CurveElement
/// selects the overload returning a tuple of ElementIds and Curves; Curve selects the bool answer.
/// </summary>
internal interface ICurveMatcher
{
    System.ValueTuple<System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId>, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>>
        CurvesMatch(System.Collections.Generic.IList<Autodesk.Revit.DB.CurveElement> curveElements, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
    bool CurvesMatch(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> boundaryCurves, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> previousLines);
}

/// <summary>
/// Both parameters are Element, so swapping target and source still compiles. Callers must follow
/// the declared order.
/// </summary>
internal interface IElementLinker
{
    void LinkElements(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Element source);
}

internal interface IDocumentTask
{
    void Run();
    void RunForDocument(Autodesk.Revit.DB.Document document);
}

/// <summary>
/// Type is the only member that returns data: a read-only Controls.SelectedElementKind that callers
/// can use to tell panels apart.
/// </summary>
internal interface IPanelState
{
    void Show();
    void Hide();
    void Activate();
    Controls.SelectedElementKind Type { get; }
    void Deactivate();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface IApplicationHook
{
    void OnApplicationEvent(UIApplication uiApplication);
}

/// <summary>
/// The region is a named tuple of two System.Drawing.Point values. These are integer 2D
/// coordinates, not model XYZ positions, so callers convert before using them in model space.
/// </summary>
internal interface IElementFilter
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Element> GetElementsInRegion(Autodesk.Revit.DB.View view, (System.Drawing.Point start, System.Drawing.Point end) axis);
}

/// <summary>
/// BuildPolylines returns nested lists of XYZ pairs from one double argument. IPointPairGrouper
/// returns the same nested shape from a flat pair list, so both outputs can feed the same consumer.
/// </summary>
internal interface IPolylineBuilder
{
    System.Collections.Generic.List<System.Collections.Generic.List<(Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ)>>
        BuildPolylines(double triangleLength);
    void BuildPolylinesFor(ITopoElementWrapper element);
}

internal interface IStartable
{
    void Start();
}

/// <summary>
/// Accepts a pick source in three forms: a UIDocument, a model-space XYZ, or an integer screen
/// Point.
/// </summary>
internal interface IPointPicker
{
    void PickFromDocument(Autodesk.Revit.UI.UIDocument uiDoc);
    void PickPoint(Autodesk.Revit.DB.XYZ toSearch);
    void PickScreenPoint(System.Drawing.Point pixelPos);
}

internal interface IApplicationStarter
{
    void StartApplication(UIApplication uiApplication);
}

internal interface ITopographyConverter
{
    SlopeSettings GetSlopeSettings(Autodesk.Revit.DB.Architecture.TopographySurface surface);
}

/// <summary>
/// Subscribe receives the UIApplication but Unsubscribe receives nothing. An implementation that
/// needs the application to detach must keep it from the Subscribe call.
/// </summary>
internal interface IEventSubscriber
{
    void Subscribe(UIApplication uiApplication);
    void Unsubscribe();
    void SubscribeEdges(System.Action<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ> action);
    void UnsubscribeEdges(System.Action<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ> action);
}

internal interface IRunnable
{
    void Stop();
}

internal interface IResettable
{
    void Reset();
}

/// <summary>
/// WriteBatch returns a BatchResult for each call. Flush takes no data, so anything it writes must
/// already be held from earlier WriteBatch calls.
/// </summary>
internal interface IBatchWriter
{
    BatchResult WriteBatch(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SketchItem> curveElements);
    void Flush();
}

internal interface IControlledAppRegistrar
{
    void RegisterControls(UIControlledApplication uiControlledApplication);
}

/// <summary>
/// Both arguments are TopographySurface, so a swapped new/old pair compiles silently. The declared
/// order is newSurface first, then oldSurface.
/// </summary>
internal interface ITopographyMerger
{
    void MergeSurfaces(Autodesk.Revit.DB.Architecture.TopographySurface newSurface, Autodesk.Revit.DB.Architecture.TopographySurface oldSurface);
}

internal interface IElementIdProvider
{
    Autodesk.Revit.DB.ElementId GetActiveElementId(UIApplication uiApplication);
}

internal interface IAnalysisResultFactory
{
    /// <summary>
    /// CreateResult builds a SegmentItem from a document, a point list and a thickness.
    /// CreateResultFrom returns nothing and works from an IToposolidUpdater instead.
    /// </summary>
    SegmentItem CreateResult(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, double thickness);
    void CreateResultFrom(IToposolidUpdater toleranceMesh);
}

internal interface IGuidProvider
{
    System.Guid GetGuid();
    /// <summary>
    /// GetGuid returns a value, while GetGuidFor is void and returns nothing to the caller for the
    /// element it receives.
    /// </summary>
    void GetGuidFor(Autodesk.Revit.DB.Element element);
}

/// <summary>
/// Profile methods take a CanvasPointMarker. ShowAll, HideAll and the bool setters act without one,
/// so they work on whatever the controller already holds.
/// </summary>
internal interface IVisibilityController
{
    void ApplyProfile(CanvasPointMarker eventSelector);
    void ApplyProfileVisibility(CanvasPointMarker eventSelector);
    void ShowAll();
    void HideAll();
    void SetProfileEnabled(bool enabled);
    void SwitchClosedLoopShapes();
    void SetVisibility(bool enabled);
}

internal interface IPathExtractor
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> ExtractPath(BoundaryLoop mesh);
}

internal interface IAppInitializer
{
    void InitializeApplication(UIApplication uiApplication);
}

internal interface IViewPointTransformer
{
    Autodesk.Revit.DB.XYZ TransformPoint(Autodesk.Revit.DB.XYZ toProject, Autodesk.Revit.DB.View view);
}

/// <summary>
/// GenerateCurves takes a curve list and returns nothing, while GetCurves returns a list for the
/// same element and SlopeSettings. HasCurves gives a bool test on an element alone.
/// </summary>
internal interface IElementCurveGenerator
{
    void GenerateCurves(Autodesk.Revit.DB.Element element, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves, SlopeSettings material);
    System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> GetCurves(Autodesk.Revit.DB.Element element, SlopeSettings material);
    System.Guid GetCurveGuid();
    bool HasCurves(Autodesk.Revit.DB.Element element);
}

internal interface IViewOverlay
{
    void ShowOverlay(Autodesk.Revit.DB.View view);
    void HideOverlay();
    void ClearOverlay();
}

internal interface IReferenceResolver
{
    FaceSelectionBuilder ResolveReference(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference);
}

/// <summary>
/// TryAddValue follows the Try pattern and returns a bool instead of throwing. LoadDocument and
/// Load, Save, Clear and Refresh split document-scoped loading from parameterless upkeep.
/// </summary>
internal interface IDataSource
{
    bool TryAddValue(int hundredDouble, double thicknessValue);
    System.Collections.Generic.IList<CurveAnchor> GetItems();
    void LoadDocument(Autodesk.Revit.DB.Document doc);
    void Load();
    void Save();
    void Clear();
    void SetPoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    void Refresh();
}

internal interface IConfigurable
{
    void Configure();
    void ConfigureWithScheme(ColorScheme colors);
}

/// <summary>
/// FormatValue and TryParseValue both take an InternalUnitType, so a round trip passes the same
/// unit to both. TryParseValue reports failure through its bool result, with the number in the out
/// parameter. SetUnits supplies the Revit Units used for formatting.
/// </summary>
internal interface IUnitFormatter
{
    string FormatValue(double internalValue, InternalUnitType unit);
    bool TryParseValue(string textValue, InternalUnitType unit, out double doubleValue);
    void SetUnits(Autodesk.Revit.DB.Units units);
}

/// <summary>
/// Three independent get/set pairs. Nothing in the contract requires the minimum to stay at or
/// below the maximum, so callers cannot rely on that ordering from this interface alone.
/// </summary>
internal interface IThresholdSettings
{
    double GetMinimum();
    void SetMinimum(double value);
    double GetMaximum();
    void SetMaximum(double value);
    double GetTolerance();
    void SetTolerance(double value);
}

internal interface ICurveGrouper
{
    /// <summary>
    /// Returns groups of XYZ lists built from a wrapped element and a curve list, so one call can
    /// yield several separate point sequences.
    /// </summary>
    System.Collections.Generic.IList<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>> GroupCurves(ITopoElementWrapper element, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}

internal interface IFlagProvider
{
    bool IsEnabled();
}

internal interface IItemSink
{
    void AddItems(System.Collections.Generic.IList<SegmentItem> triangles);
}

internal interface ILineMerger
{
    /// <summary>
    /// Both line lists share a type. Passing them in reverse order still compiles.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.Line> MergeLines(
        Autodesk.Revit.DB.Document document,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Line> first,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Line> second);
}

internal interface IPointSampler
{
    /// <summary>
    /// Takes two XYZ lists plus a bool and a tolerance and returns one XYZ list. The roles of the
    /// two inputs are fixed only by their order.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> SamplePoints(
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points,
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> samples,
        bool flag,
        double tolerance);
}

internal interface ISchemaProvider
{
    void Initialize();
    SchemaInfo GetSchema(Autodesk.Revit.DB.Document document);
}

internal interface ICurveFilter
{
    bool IsValidCurve(Autodesk.Revit.DB.Curve toCheck);
    bool IsCurveOutside(Autodesk.Revit.DB.Curve toCheck, System.Collections.Generic.IList<Autodesk.Revit.DB.Line> boundaries);
}

internal interface IDrawingController
{
    void DrawApplication(UIApplication uiApplication);
    void Draw();
    void ClearDrawing();
}

/// <summary>
/// RelateElements follows the target-then-source order used by IElementLinker. RelateByGuids links
/// one element to a list of Guids rather than to another element.
/// </summary>
internal interface IElementRelation
{
    void RelateElements(Autodesk.Revit.DB.Element target, Autodesk.Revit.DB.Element source);
    void AddRelation(Autodesk.Revit.DB.Element element);
    void RegisterMetadata(Autodesk.Revit.DB.Element element);
    void RelateByGuids(Autodesk.Revit.DB.Element element, System.Collections.Generic.IList<System.Guid> curveGuids);
}

/// <summary>
/// Both methods take a document, a BoundaryLoop and a wrapped element, but the last two come in
/// different orders. Only GenerateLines returns the lines it makes.
/// </summary>
internal interface ILineGenerator
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Line> GenerateLines(Autodesk.Revit.DB.Document document, ITopoElementWrapper element, BoundaryLoop m);
    void GenerateLinesReversed(Autodesk.Revit.DB.Document document, BoundaryLoop m, ITopoElementWrapper element);
}

internal interface IAppRunner
{
    void RunApplication(UIApplication uiApplication);
}

internal interface IPointPairGrouper
{
    /// <summary>
    /// Turns a flat list of XYZ pairs into the nested list-of-lists shape that
    /// IPolylineBuilder.BuildPolylines also returns.
    /// </summary>
    System.Collections.Generic.List<System.Collections.Generic.List<(Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ)>> GroupPointPairs(System.Collections.Generic.IList<(Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ)> schema);
}

internal interface IFlagController
{
    void SetFlag(bool value);
    void SetFlagForApplication(UIApplication uiApplication);
    void SetFlagEnabled(bool value);
}

internal interface IElementVisibilityChecker
{
    /// <summary>
    /// Answers for one surface ElementId in the given application. The extra bool is passed
    /// straight through to the implementation.
    /// </summary>
    bool IsElementVisible(UIApplication uiApplication, Autodesk.Revit.DB.ElementId surfaceId, bool simulate);
}

internal interface IAppLauncher
{
    void LaunchApplication(UIApplication uiApplication);
}

internal interface ISurfaceElementFactory
{
    /// <summary>
    /// Takes the source TopographySurface, curves and a BoundaryLoop, and returns only the
    /// ElementId of the new surface. Callers look the element up in the document when they need it.
    /// </summary>
    Autodesk.Revit.DB.ElementId CreateTopographySurfaceFromCurves(
        UIApplication uiApplication,
        Autodesk.Revit.DB.Architecture.TopographySurface from,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves,
        BoundaryLoop mesh);
}

internal interface IStatusHandler
{
    void ShowStatus();
    void ShowWarning();
    void HideStatus();
}

internal interface IEventHandler
{
    void OnEvent();
    void OnEventEnd();
}

internal interface IMeshBuilder
{
    Autodesk.Revit.DB.Mesh BuildMesh(System.Collections.Generic.IList<Autodesk.Revit.DB.TessellatedFace> shape);
}

/// <summary>
/// BeginTransaction takes a Document while EndTransaction takes nothing, so the open transaction is
/// held by the implementation between the two calls. In the Revit API a TransactionGroup can be
/// committed only after the transactions inside it are closed, so CommitGroup follows
/// CommitTransaction for the same work.
/// </summary>
internal interface ITransactionManager
{
    void BeginTransaction(Autodesk.Revit.DB.Document document);
    void EndTransaction();
    void BeginContext(CommandContext context);
    void CommitTransaction(Autodesk.Revit.DB.Transaction transaction);
    void CommitGroup(Autodesk.Revit.DB.TransactionGroup transactionGroup);
}

internal interface IPlanarCheck
{
    bool IsPlanar(ITopoElementWrapper topo);
}

internal interface ISettingsValues
{
    /// <summary>
    /// GetSettings returns an untyped pair of objects, so callers cast both items to the types they
    /// expect for the ToolCommand passed. The setters each push one value and return nothing.
    /// </summary>
    System.ValueTuple<object, object> GetSettings(Controls.ToolCommand autoApplyTuple);
    void SetApplication(UIApplication uiApplication);
    void SetNullableValue(double? value);
    void SetName(string value);
    void SetEnabled(bool value);
    void SetPoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    void SetDoubleA(double value);
    void SetDoubleB(double value);
    void SetIndex(int value);
    void SetIntA(int value);
    void SetDoubleC(double value);
    void SetIntB(int value);
    void SetFlagA(bool value);
    void SetIntC(int value);
    void SetCount(int value);
    void SetFlagB(bool value);
    void SetOptions(Controls.CadSelectionMode value);
    void SetText(string value);
}

internal interface IParameterAccessor
{
    /// <summary>
    /// The index is nullable int, so both getter and setter accept a call with no index. The value
    /// passed and returned is an IPointTransformer.
    /// </summary>
    IPointTransformer GetParameterValue(Autodesk.Revit.DB.Element element, int? index);
    void SetParameterValue(Autodesk.Revit.DB.Element element, IPointTransformer support, int? index);
}

internal interface IToposolidWriter
{
    void WriteToposolid(Autodesk.Revit.DB.Toposolid element, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}

internal interface IFileExporter
{
    void ExportLines(string fileName, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    /// <summary>
    /// ExportLines is overloaded on list element type, XYZ or Line. A call passing a null list
    /// literal matches both overloads and does not compile without a cast.
    /// </summary>
    void ExportLines(string fileName, System.Collections.Generic.IList<Autodesk.Revit.DB.Line> list);
}

/// <summary>
/// OnStartup receives the UIControlledApplication that Revit passes while an external application
/// starts up. OnApplicationStart receives the fuller UIApplication, which is available only later.
/// </summary>
internal interface IAppLifecycle
{
    void OnStartup(UIControlledApplication application);
    void OnApplicationStart(UIApplication application);
    void OnShutdown();
    void OnSuspend();
    void OnPointChanged(System.Drawing.Point point);
    void OnResume();
}

internal interface IGeometryBuffer
{
    /// <summary>
    /// FillBuffer takes three separate XYZ lists for one element. GetBufferPoints and
    /// GetBufferEdges each read back one list per element.
    /// </summary>
    void FillBuffer(Autodesk.Revit.DB.Element element, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> firstPoints, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> secondPoints, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> thirdPoints);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetBufferPoints(Autodesk.Revit.DB.Element element);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GetBufferEdges(Autodesk.Revit.DB.Element element);
    System.Guid GetBufferGuid();
}

/// <summary>
/// Host window contract for a WPF UserControl body and header. It has setters for visibility,
/// resizing, top-most, modal and close behaviour, plus entry points keyed by SketchModeViewModel,
/// TopoKind and ToolCommand.
/// </summary>
internal interface IWindowHost
{
    void ShowHost(SketchModeViewModel newActiveTool);
    void SetContent(System.Windows.Controls.UserControl userControl);
    void SetHeaderContent(System.Windows.Controls.UserControl userControl);
    void SetHostVisible(bool enabled);
    void SetHeaderVisible(bool enabled);
    void SetResizable(bool enabled);
    void ShowWithOptions(Controls.TopoKind element);
    void SetHeaderOptions(Controls.TopoKind element);
    void SetTopMost(bool enabled);
    void SetModal(bool enabled);
    void SetCloseable(bool enabled);
    void ApplyWindowSettings(Controls.ToolCommand tuple);
}

internal interface IMessageNotifier
{
    void Notify();
    void NotifyClear();
    void NotifyMessage(string text);
}

internal interface IElementStyler2
{
    void ResetStyle();
    void ApplyStyle(Autodesk.Revit.DB.ElementId viewId, ColorScheme scheme);
}

internal interface IFaceGrouper
{
    System.Collections.Generic.IList<System.Collections.Generic.List<Autodesk.Revit.DB.Face>> GroupFaces(System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
}

internal interface IAppHandler
{
    void Initialize(UIApplication uiApplication);
}

/// <summary>
/// Init receives the UIControlledApplication. The three bool queries take no arguments, so whatever
/// they answer from must already be held by the implementation.
/// </summary>
internal interface PointFactory
{
    void Init(UIControlledApplication application);
    bool IsDeleteThrowAPIAvailable();
    bool IsPluralAddingPointsAvailable();
    bool IsNewCurveIntersectionMethodAvailable();
}

internal interface IActionBinder
{
    void BindApplication(UIApplication uiApplication);
    void UnbindApplication(UIApplication uiApplication);
    /// <summary>
    /// Binds seven delegates by position: three plain Actions, then a Func of int, an Action of int
    /// and two more Funcs of int. Swapping two delegates of the same type compiles without error.
    /// </summary>
    void BindActions(
        System.Action first,
        System.Action second,
        System.Action third,
        System.Func<int> getFirstValue,
        System.Action<int> changeValue,
        System.Func<int> getSecondValue,
        System.Func<int> getThirdValue);
    void UnbindActions();
    void EnableBindings();
    void DisableBindings();
    void ResetBindings();
}

internal interface IToolController
{
    void StartTool(UIApplication uiApplication);
    void StopTool();
    void PauseTool();
    void ResumeTool();
    void CancelTool();
    void StartToolNamed(string info);
}

/// <summary>
/// Two overloads share the FindCurveFaceIntersections name: one takes curves and faces, the other
/// takes points and meshes. FindAllIntersections takes all three lists together.
/// </summary>
internal interface IIntersectionFinder
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> FindCurveFaceIntersections(
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> FindCurveFaceIntersections(
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Mesh> meshFaces);
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> FindAllIntersections(
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Mesh> meshFaces);
}

/// <summary>
/// Builds Toposolid elements from an existing solid, an ElementId, points, curve loops or both. The
/// two BuildFromLoopsAndPoints overloads differ only in argument order, and the compiler picks
/// between them by the types of the two lists.
/// </summary>
internal interface IToposolidBuilder
{
    void BuildApplication(UIApplication uiApplication);
    Autodesk.Revit.DB.Toposolid BuildFromToposolid(Autodesk.Revit.DB.Toposolid initial);
    Autodesk.Revit.DB.Toposolid BuildFromLoops(
        Autodesk.Revit.DB.Document document,
        System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> curveLoops);
    Autodesk.Revit.DB.Toposolid BuildFromLoopsAndPoints(
        Autodesk.Revit.DB.Document document,
        System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> curveLoops,
        System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    /// <summary>
    /// Returns nothing, unlike the other Build methods. targetElement comes first and toJoin
    /// second, and both are Toposolid, so a swap compiles silently.
    /// </summary>
    void BuildMerged(Autodesk.Revit.DB.Toposolid targetElement, Autodesk.Revit.DB.Toposolid toJoin);
    Autodesk.Revit.DB.Toposolid BuildFromElementId(Autodesk.Revit.DB.ElementId elementId);
    Autodesk.Revit.DB.Toposolid BuildFromLoopsAndPoints(
        Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points,
        System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> curveLoops);
    Autodesk.Revit.DB.Toposolid BuildFromPoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}

internal interface ISketchConverter
{
    System.Collections.Generic.IList<SegmentItem> ConvertSketchCurves(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchCurve> curveLines);
}

internal interface ITopographyEditor
{
    /// <summary>
    /// EditSurface works from a host TopographySurface plus curves. EditSurfaceFromLoop needs only
    /// a BoundaryLoop, and both return the resulting surface.
    /// </summary>
    Autodesk.Revit.DB.Architecture.TopographySurface EditSurface(
        UIApplication uiApplication,
        Autodesk.Revit.DB.Architecture.TopographySurface hostTopography,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
    Autodesk.Revit.DB.Architecture.TopographySurface EditSurfaceFromLoop(
        UIApplication uiApplication,
        BoundaryLoop mesh);
}

internal interface IElementPairLinker
{
    /// <summary>
    /// Both parameters are Element, with newTopo first and oldTopo second. The compiler cannot
    /// catch reversed arguments.
    /// </summary>
    void PairElements(Autodesk.Revit.DB.Element newTopo, Autodesk.Revit.DB.Element oldTopo);
}

internal interface IOptionsReceiver
{
    void ReceiveOptions(ProgressArgs elemPt);
}

internal interface ICurveSimplifier
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> SimplifyCurves(System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> boundaries);
}

internal interface IElementJoiner
{
    /// <summary>
    /// Declared order is the copy first, then the original.
    /// </summary>
    void JoinElements(Autodesk.Revit.DB.Element copy, Autodesk.Revit.DB.Element original);
}

internal interface IDocumentHandler
{
    void HandleDocument(Autodesk.Revit.DB.Document document);
    void HandleDocumentOptions(Controls.TopoKind zoneElement);
}

internal interface IMeshFromCurves
{
    Autodesk.Revit.DB.Mesh BuildMeshFromCurves(
        Autodesk.Revit.DB.Document document,
        System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> boundaries);
}

internal interface IToolWindow
{
    void OpenWindow();
    void CloseWindow();
    void ShowWindow();
    void HideWindow();
    void OpenWindowFor(UIDocument uiDoc);
}

internal interface IFaceProvider
{
    void LoadFaces(Autodesk.Revit.DB.Document document);
    /// <summary>
    /// LoadFaces is document-scoped and returns nothing. GetFacesForReference reads faces for one
    /// Reference, so it depends on state held from an earlier load.
    /// </summary>
    System.Collections.Generic.IList<Autodesk.Revit.DB.Face> GetFacesForReference(Autodesk.Revit.DB.Reference reference);
}

internal interface IPointGenerator
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> GeneratePoints(UIApplication uiApplication, ITopoElementWrapper curveLoop);
}

internal interface IStateQuery
{
    /// <summary>
    /// Returns an unnamed pair of bools, read as Item1 and Item2. The list of obstruction
    /// ElementIds is an input only.
    /// </summary>
    System.ValueTuple<bool, bool> QueryStates(UIApplication uiApplication, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> obstructions);
    System.Collections.Generic.IList<CurveAnchor> GetItemsByState(bool forSlopeValue);
}

internal interface IFlagQuery
{
    /// <summary>
    /// Same unnamed bool pair as QueryStates, but worked out from the application alone.
    /// </summary>
    System.ValueTuple<bool, bool> QueryFlags(UIApplication uiApplication);
}

/// <summary>
/// Processes work at five scopes: application, ElementId, ElementSettingsRecord, Element, or
/// everything at once through ProcessAll.
/// </summary>
internal interface IElementProcessor
{
    void ProcessApplication(UIApplication uiApplication);
    void ProcessElementId(Autodesk.Revit.DB.ElementId viewId);
    void ProcessViewSettings(ElementSettingsRecord arg);
    void ProcessElement(Autodesk.Revit.DB.Element element);
    void ProcessAll();
}

internal interface IElementIdSource
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> GetElementIds(UIDocument uiDoc);
}

internal interface ITopoEditor
{
    void EditToposolid(Autodesk.Revit.DB.Toposolid element, BoundaryLoop m);
}

/// <summary>
/// Loads and saves one DataRecord per Revit Document. SaveRecord takes the document and the record
/// to store.
/// </summary>
internal interface IDataStore
{
    DataRecord LoadRecord(Autodesk.Revit.DB.Document document);
    void SaveRecord(Autodesk.Revit.DB.Document document, DataRecord settings);
}

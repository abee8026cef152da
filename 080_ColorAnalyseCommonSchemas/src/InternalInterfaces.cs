/*
 * Declares the internal contracts that the IoC container maps to concrete classes. Many take Revit
 * types such as UIApplication, Document, View and ElementId. Their lifetimes come from the
 * registrations, so some resolve to one shared object and others to a new one each time.
 * IMeshColorMapper, IExecutable and IRunnable have no mapping of their own in the container.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using System.Collections.Generic;

/// <summary>
/// Offers two overloads, one with and one without a UIApplication; each resolve builds a new
/// RangeSettingsHolder.
/// </summary>
internal interface IAvailabilityCheck {
    bool IsAvailable(UIApplication uiApp);
    bool IsAvailable();
}

internal interface IRecordReader {
    AnalysisRecord ReadRecord(SurfaceSource source);
}

internal interface IViewApplier {
    void ApplyToView(UIApplication uiApp, View view);
}

/// <summary>
/// Load and save both work on the whole list of records for a document, served by a single shared
/// AddInIdentity.
/// </summary>
internal interface IAnalysisRecordStore {
    IList<AnalysisRecord> LoadRecords(Document doc);
    void SaveRecords(Document doc, IList<AnalysisRecord> records);
}

/// <summary>
/// Start and Stop form a pair. Every caller reaches the same shared TriangleRangeStore.
/// </summary>
internal interface IViewSetup {
    void Start();
    void Stop();
}

/// <summary>
/// Extends Revit's IUpdater. Register takes a UIControlledApplication, the object Revit passes to
/// an add-in at startup, and each resolve builds a new AnalysisRecordUpdater.
/// </summary>
internal interface IRevitUpdater : IUpdater {
    void Register(UIControlledApplication application);
}

internal interface IContextProvider {
    SurfaceSource GetContext(UIApplication uiApp);
}

internal interface IReferenceResolver {
    SurfaceSource ResolveReference(Document doc, Reference reference);
    SurfaceSource ResolveReference(Document doc, string first, string second);
}

internal interface IOptionsProvider {
    AnalysisOptions GetOptions(UIApplication uiApp);
}

/// <summary>
/// The action chooses between Rename and Duplicate for a name that already appears in
/// existingNames.
/// </summary>
internal interface IDuplicateNameResolver {
    string ResolveName(UIApplication uiApp, string name, IList<string> existingNames, NameConflictAction action);
}

internal interface INameListPresenter {
    void ShowNames(UIApplication uiApp, IList<string> names);
}

internal interface ISessionFactory {
    AnalysisSession CreateSession(UIApplication uiApp);
}

/// <summary>
/// Mapped to one shared KeyPressHandler, so SetLastName and GetLastName from any caller reach the
/// same object.
/// </summary>
internal interface IAnalysisRunner {
    void OpenMaterialLibrary(UIApplication uiApp, AnalysType analysType, bool flag);
    void OpenMaterialLibrary(string name);
    string GetLastName();
    void SetLastName(string name);
}

internal interface IRefreshable {
    void Refresh();
}

internal interface IEnabledCheck {
    bool IsEnabled(UIApplication uiApp);
}

internal interface IElementSelector {
    void SelectElements(UIApplication uiApp, IList<ElementId> elementIds);
}

internal interface IFlagProvider {
    bool IsActive();
}

internal interface IMessageSink {
    void Post(string message);
}

internal interface IExecutable {
    void Execute();
}

internal interface IStringTransformer {
    string Transform(string value);
}

/// <summary>
/// Collect receives the document while GetCollected takes nothing, so a result comes only from an
/// earlier Collect on the shared LevelRangeFactory.
/// </summary>
internal interface IElementCollector {
    void Collect(Document doc);
    IList<AnalysisLevelInfo> GetCollected();
}

internal interface IGeometryProvider {
    IList<GeometryObject> GetGeometry(UIApplication uiApp, SurfaceSource source, EnvRangeSchema envRangeSchema, ElementId elementId);
}

internal interface IDocumentInitializer {
    void Initialize();
    void Initialize(Document doc);
}

internal interface IApplicationCheck {
    bool CanExecute(UIApplication uiApp);
}

internal interface IRecordFactory {
    AnalysisRecord CreateRecord(UIApplication uiApp, SurfaceSource source);
}

internal interface IEnvRangeStore {
    IList<EnvRangeSchema> LoadEnvRanges(Document doc);
    void SaveEnvRanges(Document doc, IList<EnvRangeSchema> envRanges);
}

/// <summary>
/// CalculateRange returns an unnamed pair of doubles for a source and analysis type. Reset and
/// Invalidate act on the one shared LegendRangeBuilder.
/// </summary>
internal interface IRangeCalculator {
    void Reset();
    (double, double) CalculateRange(SurfaceSource source, AnalysType analysType);
    void Invalidate();
}

internal interface IEnvRangeApplier {
    void Apply(UIApplication uiApp, string name, SurfaceSource source);
    void Apply(string name);
    void Apply(IList<EnvRangeSchema> envRanges);
}

internal interface IDocumentCleaner {
    void Cleanup(Document doc);
}

internal interface IConfigHolder {
    AnalysisConfig GetConfig();
    void SetConfig(AnalysisConfig config);
}

internal interface IEnvRangeCommand {
    void Run(UIApplication uiApp);
    void Run(EnvRangeSchema envRangeSchema, SurfaceSource source, string name);
}

/// <summary>
/// Returns, for each range element, its list of triangle points. Only the derived
/// IColoredMeshMapper is registered.
/// </summary>
internal interface IMeshColorMapper {
    Dictionary<EnvRangeElementNew, IList<TrianglePoints>> MapColors(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> rangeElements, SurfaceSource source);
}

internal interface IAnalysisValueProvider {
    void Update(UIApplication uiApp);
    double GetValue(SurfaceSource source, AnalysType analysType);
    void Clear();
}

internal interface IAnalysisStarter {
    void Start(UIApplication uiApp, SurfaceSource source, string name);
}

/// <summary>
/// Overloads that take a Document work against the document, and those without one go to the single
/// shared AnalysisRangeProvider. The two StoreEnvRanges overloads also differ in taking IList or
/// List.
/// </summary>
internal interface IEnvRangeRepository {
    void LoadEnvRanges(Document doc);
    IList<EnvRangeSchema> LoadEnvRanges(AnalysType analysType);
    IList<EnvRangeSchema> LoadEnvRanges();
    void StoreEnvRanges(IList<EnvRangeSchema> envRanges);
    void PurgeEnvRanges(Document doc);
    void StoreEnvRanges(Document doc, List<EnvRangeSchema> envRanges);
}

/// <summary>
/// ResolvePalette comes in two forms: colors plus a count, returning a color list, or a name,
/// returning a ColorScheme.
/// </summary>
internal interface IColorPaletteProvider {
    IList<Color> ResolvePalette(IList<Color> colors, int count);
    ColorScheme GetPalette();
    ColorScheme ResolvePalette(string name);
}

/// <summary>
/// Adds Begin and Complete to the inherited MapColors and is served by one shared
/// ElevationShapeGrouper.
/// </summary>
internal interface IColoredMeshMapper : IMeshColorMapper {
    void Begin();
    void Complete();
}

internal interface IElementParameterSetter {
    void SetParameter(Element element, string value);
}

internal interface IEnvRangeMerger {
    IList<EnvRangeSchema> MergeEnvRanges(IList<EnvRangeSchema> first, IList<EnvRangeSchema> second);
}

internal interface IDefaultTemplateProvider {
    ElementId GetDefaultTemplateId(UIApplication uiApp);
}

/// <summary>
/// Six members over UIDocument, View and ViewPlan; each resolve builds a new CategoryFilterLookup.
/// </summary>
internal interface IViewHandler {
    void ApplyView(UIDocument uiDoc);
    void ApplyView(View view);
    void ApplyView(ViewPlan viewPlan, double value);
    void ResetView(View view);
    void RefreshView(View view);
    void ApplyView(UIDocument uiDoc, IList<ElementId> elementIds);
}

internal interface IDocumentProcessor {
    void Process();
    void Process(Document doc);
}

/// <summary>
/// Mapped to one shared MultiLangManager, the same object the multilang command casts back to that
/// class.
/// </summary>
internal interface IMultilangTranslator {
    string Translate(MultiLangKey key);
}

internal interface IItemReceiver {
    void Receive(ExportSettings settings);
    void Receive(ColorSchemeData data);
}

/// <summary>
/// SelectionFilterKind has a single member, TopoElemSelectionFilter, so that is the only kind a
/// caller can pass.
/// </summary>
internal interface ISelectionFilterFactory {
    ISelectionFilter CreateSelectionFilter(UIApplication uiApp, SelectionFilterKind kind);
    ElementFilter CreateElementFilter();
}

internal interface IAnalysisColorMapper {
    Dictionary<EnvRangeElementNew, IList<TrianglePoints>> MapAnalysisColors(IList<MeshTriangle> triangles, IList<EnvRangeElementNew> rangeElements, AnalysType analysType, SurfaceSource source);
}

internal interface IElementFilterProvider {
    void ApplyParameterFilter(Element element, string value);
    ElementFilter CreateParameterFilter();
    string GetParameterValue(Element element);
}

/// <summary>
/// CreatePanel returns a WPF UserControl. DisplayStyle is Revit's view display-style enum.
/// </summary>
internal interface IPanelProvider {
    System.Windows.Controls.UserControl CreatePanel(UIApplication uiApp);
    void ShowElements(IList<ElementId> elementIds);
    void Clear();
    void SetDisplayStyle(DisplayStyle displayStyle);
}

internal interface IElementFilterSource {
    ElementFilter GetFilter();
}

/// <summary>
/// Prepare is the only member that receives the document. Tessellate works from the faces alone on
/// the same shared TessellatedFaceBuilder.
/// </summary>
internal interface ITessellationProcessor {
    void Prepare(Document doc);
    IList<GeometryObject> Tessellate(List<TessellatedFace> faces);
}

/// <summary>
/// Like IExecutable, this interface has no registration in the container.
/// </summary>
internal interface IRunnable {
    void Run();
}

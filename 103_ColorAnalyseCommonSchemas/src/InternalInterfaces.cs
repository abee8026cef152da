/*
 * Declares the add-in's internal service contracts, most of them bound to an implementation in
 * IoCContainer and obtained through ResolveMain. All but ISelectionFilterProvider sit in the
 * global namespace, so any file in the assembly can use them without a using directive. Whether an
 * implementation's state is shared depends on its registration. ICalculationService,
 * IMultilangProvider, IRangeService, ISettingsWriter, IAnalysisLauncher, IColorPalette,
 * IFilterRegistry, ITopoExporter, ITemplateLifecycle, IGeometryBuilder, IElementColorizer,
 * IAnalysisRecordsStore and IAnalysisRunner are container singletons. The other registered ones
 * are built anew on each resolve.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;

internal interface IDocumentState
{
    bool IsReady();
    object GetState();
    void Reset();
}

/// <summary>
/// Implemented by the singleton AnalysisValueCalculator, so Recalculate and Clear act on one
/// instance shared by all callers. GetRange returns a named tuple whose parts are read as .x and
/// .y.
/// </summary>
internal interface ICalculationService
{
    void Recalculate();
    (double x, double y) GetRange(AnalysisSource source, AnalysType analysType);
    void Clear();
}

internal interface IMultilangProvider
{
    string GetText(MultiLangKey key);
    void BuildTranslationLib();
    System.Windows.Media.ImageSource GetIcon();
}

internal interface IDocumentUpdater
{
    void Update();
    void Update(Document document);
}

internal interface IElementParameterWriter
{
    void SetParameter(Element element, string value);
}

internal interface IDocumentInitializer
{
    void Initialize();
    void Initialize(Document document);
}

internal interface IElementFilterProvider
{
    void SetElementValue(Element element, string value);
    ElementFilter GetFilter();
    string ReadValue(Element element);
    bool HasStorage(Element element);
    bool IsConnectedAnalysColorSlopeIncludedInExtensibleStorage(Element element, string analysisElementUniqueId);
}

internal interface IAnalysisRunner
{
    void Run(UIApplication uiApp);
    double CalculateValue(AnalysisSource source, AnalysType analysType);
    void Reset();
}

internal interface IDocumentCleaner
{
    void Clean(Document document);
}

internal interface IViewController
{
    System.Windows.Controls.UserControl CreateView(UIApplication uiApp);
    void SetElements(IList<ElementId> elementIds);
    void Reset();
    void SetDisplayStyle(DisplayStyle displayStyle);
}

internal interface IAccessChecker
{
    bool CanAccess(UIApplication uiApp);
}

internal interface IFlagProvider
{
    bool GetFlag();
}

internal interface IRecordLoader
{
    AnalysisRecord LoadRecord(AnalysisSource source);
}

internal interface IEnvironmentHolder
{
    TemplateDecision GetDecision();
    void SetDecision(TemplateDecision decision);
}

internal interface IStringTransformer
{
    string Transform(string value);
}

/// <summary>
/// TestingWindowTestExternalCommand calls Prepare on the active document before launching an
/// analysis. GetRanges has one overload filtered by AnalysType and one without. SaveRanges here
/// takes a List, while IRangeStore.SaveRanges takes an IList.
/// </summary>
internal interface IRangeService
{
    void Prepare(Document document);
    IList<EnvRangeSchema> GetRanges(AnalysType analysType);
    IList<EnvRangeSchema> GetRanges();
    void SetRanges(IList<EnvRangeSchema> ranges);
    void Validate(Document document);
    void SaveRanges(Document document, List<EnvRangeSchema> ranges);
    string GetNameOfCurrentSchema(string uniqueId);
    EnvRangeSchema GetSchemaByUniqueId(string uniqueId);
}

internal interface IRangeMerger
{
    IList<EnvRangeSchema> MergeRanges(IList<EnvRangeSchema> first, IList<EnvRangeSchema> second);
}

internal interface IRangeStore
{
    IList<EnvRangeSchema> LoadRanges(Document document);
    void SaveRanges(Document document, IList<EnvRangeSchema> ranges);
}

internal interface ISettingsWriter
{
    void Apply(UIApplication uiApp, string name, AnalysisSource source);
    void Apply(string name);
    void Apply(IList<EnvRangeSchema> ranges);
    double GetBaseElevation();
    EnvRangeSchema GetSelectedRangeSchema();
    string GetSelectedSchemaName();
    bool IsClosing();
    void Reset();
}

internal interface IRecordProvider
{
    AnalysisRecord GetRecord(UIApplication uiApp, AnalysisSource source);
}

internal interface IRefreshCommand
{
    void Execute();
}

internal interface IColorPalette
{
    IList<Color> ApplyPalette(IList<Color> colors, int count);
    ColorScheme GetPalette();
    ColorScheme GetPalette(string name);
    void ClearSchemes();
    IList<ColorScheme> GetAllSchemes();
    ColorScheme GetDefaultScheme();
    void LoadSchemes();
}

/// <summary>
/// Register has one overload per value kind, phase or status, each paired with its own getter. The
/// implementation is a container singleton, so all resolvers share one instance.
/// </summary>
internal interface IFilterRegistry
{
    AnalysisPhase GetPhase();
    AnalysisStatus GetStatus();

    void Register(AnalysisPhase phase);
    void Register(AnalysisStatus status);
}

internal interface IElementFilterFactory
{
    ElementFilter CreateFilter();
    void CreateFilter(Element element);
}

/// <summary>
/// Called by DefaultTemplateManagerPublic, which exposes its result to outside code.
/// </summary>
internal interface IDefaultTemplateResolver
{
    ElementId ResolveDefaultTemplateId(UIApplication uiApp);
}

namespace ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS
{
    /// <summary>
    /// Kept in Entities.SelectionFiltersNS, which is why IoCContainer writes out its full name when
    /// registering it. SelectionFilterKind has only TopoElemSelectionFilter, which is also
    /// default(SelectionFilterKind).
    /// </summary>
    internal interface ISelectionFilterProvider
    {
        ISelectionFilter CreateSelectionFilter(UIApplication uiApp, SelectionFilterKind kind);
        ElementFilter CreateFilter();
    }
}

internal interface ITopoExporter
{
    void Load(Document document);
    IList<ElevationPoint> GetPoints();
    double GetElevation(string targetValue);
    string GetLevelName(string targetName);
}

internal interface IGeometryBuilder
{
    void Build(Document document);
    IList<GeometryObject> ToGeometry(List<TessellatedFace> faces);
}

internal interface IElementColorizer
{
    void Colorize(UIApplication uiApp);
    void Colorize(EnvRangeSchema range, AnalysisSource source, string name);
}

internal interface IGeometryProvider
{
    IList<GeometryObject> GetGeometry(UIApplication uiApp, AnalysisSource source, EnvRangeSchema range, ElementId elementId);
}

internal interface IFeatureToggle
{
    bool IsEnabled(UIApplication uiApp);
    bool IsEnabled();
}

internal interface IViewUpdater
{
    void UpdateView(UIApplication uiApp, View view);
}

/// <summary>
/// Extends Revit's IUpdater, so implementers also supply the members Revit calls for registered
/// document changes. Initialize receives a UIControlledApplication, the object Revit gives an
/// external application at startup and shutdown.
/// </summary>
internal interface IDocumentChangeUpdater : IUpdater
{
    void Initialize(UIControlledApplication application);
}

/// <summary>
/// Receives the candidate name, a list of existing names and a NameConflictAction. An uninitialised
/// NameConflictAction equals Rename, because that member is 0.
/// </summary>
internal interface IStringLocalizer
{
    string Localize(UIApplication uiApp, string name, IList<string> existingNames, NameConflictAction action);
}

internal interface IExporterResolver
{
    AnalysisSelection GetSelection(UIApplication uiApp);
}

internal interface IAnalysisRecordsStore
{
    IList<AnalysisRecord> LoadRecords(Document document);
    void SaveRecords(Document document, IList<AnalysisRecord> records);
}

internal interface ILanguageLoader
{
    void LoadLanguages(UIApplication uiApp, IList<string> languages);
}

/// <summary>
/// GetMinMaxSlope returns an unnamed tuple, so callers read Item1 and Item2. The implementation is
/// a singleton, so Start and Stop act on one instance shared by all resolvers.
/// </summary>
internal interface ITemplateLifecycle
{
    void Start();
    void Stop();
    IList<SlopedFace> GetFaces(AnalysisSource source);
    (double, double) GetMinMaxSlope(AnalysisSource source);
}

internal interface ISelectionHandler
{
    void HandleSelection(UIApplication uiApp, IList<ElementId> elementIds);
}

internal interface ISettingsNameSetter
{
    void SetName(string name);
}

/// <summary>
/// A singleton. TestingWindowTestExternalCommand calls the first Launch overload with
/// AnalysType.Slope and showWindow true after loading topography and ranges.
/// </summary>
internal interface IAnalysisLauncher
{
    void Launch(UIApplication uiApp, AnalysType analysType, bool showWindow);
    void Launch(string name);
    string GetSelectedName();
    void SetSelectedName(string name);
    void CloseEditAnalysSchemeWindow();
    IList<EnvRangeSchema> GetRanges();
    bool IsClosedByOk();
}

internal interface IItemResolver
{
    AnalysisSource ResolveItem(Document document, Reference reference);
    AnalysisSource ResolveItem(Document document, string firstId, string secondId);
}

internal interface IItemProvider
{
    AnalysisSource ProvideItem(UIApplication uiApp);
}

internal interface IWindowFactory
{
    ChosenOptions CreateWindow(UIApplication uiApp);
}

internal interface IResourceReleaser
{
    void Release();
}

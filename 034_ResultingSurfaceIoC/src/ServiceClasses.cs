/*
 * Declares service classes for a Revit add-in. Most of them receive their collaborators through
 * constructors and keep them in readonly fields for their other members. The facade is the entry
 * point: startup prepares services, an optional ribbon and event handlers, and its two creation
 * methods initialise, bind the UIApplication, then either show a window or run an excavation
 * directly, with cleanup in finally. The level/category view model holds two item lists and two
 * all-checked flags. Each flag change goes to a delegate, raises PropertyChanged and recomputes a
 * count. The mesh cutter adapts line borders to curve borders, and the pair builder joins two
 * point sources into one line.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Linq;

internal sealed partial class ElementGeometryCollector : IElementSelector
{
    private readonly IPointPicker pointPicker;
    private readonly IViewPointTransformer viewPointTransformer;
    private readonly IHighlightController highlightController;
    /// <summary>
    /// Not set by the constructor, so it keeps its default value until assigned.
    /// </summary>
    private GeometryCacheState cacheState;
    public ElementGeometryCollector(IPointPicker pointPicker, IViewPointTransformer viewPointTransformer, IHighlightController highlightController)
    {
        this.pointPicker = pointPicker;
        this.viewPointTransformer = viewPointTransformer;
        this.highlightController = highlightController;
    }
}
internal sealed partial class ExtensibleStorageFilterProvider : StorageFilterBase
{
    /// <summary>
    /// C# runs field initializers before the constructor body, so this Guid already holds its value
    /// when the constructor builds the filter below.
    /// </summary>
    private readonly System.Guid schemaGuid = new System.Guid(StringLookup.Get(-502851333));
    private readonly Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter filter;
    public ExtensibleStorageFilterProvider()
    {
        // The filter is created once per provider and kept for the provider's lifetime.
        this.filter = new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(GetSchemaGuid());
    }
}
internal sealed partial class LevelCategoryFilterViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Delegates that receive the new value of the matching all-checked flag; the flag setters call
    /// them before raising PropertyChanged.
    /// </summary>
    private LevelCategoryFilterViewModel.BoolChangedHandler allLevelsChanged;
    private LevelCategoryFilterViewModel.BoolChangedHandler allCategoriesChanged;
    private System.Collections.Generic.IList<LevelItem> levelElements;
    private System.Collections.Generic.IList<LevelItem> categoryElements;
    /// <summary>
    /// Nullable, so the bound check box can also hold a third, undetermined state.
    /// </summary>
    private System.Nullable<bool> areAllLevelsCheck;
    private System.Nullable<bool> areAllCategoriesCheck;
    private bool suppressUpdate;
    private bool isLevelGroupBoxEnabled;
    private int wholeCount;
    private System.Collections.Generic.IList<Autodesk.Revit.DB.Element> elements;
    private IMultilingualTextProvider textProvider;
    private string windowTitle;
    public LevelCategoryFilterViewModel(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> levelIds, System.Collections.Generic.IList<Autodesk.Revit.DB.Category> categories, System.Collections.Generic.IList<Autodesk.Revit.DB.Element> elements)
    {
        // Runs before any property setter, because the next line already reads textProvider to
        // build the title.
        this.Initialize(document, elements);
        this.WindowTitle = this.textProvider.GetText(ResultingSurfaceIoC.Entities.MultilangManagerNS.MultiLangKey.TltFilterByCriteria);
        this.LevelElements = this.CreateLevelItems(levelIds);
        this.CategoryElements = this.CreateCategoryItems(categories);
        // Handlers are attached before the two flags are set below. Each setter then passes true
        // to its delegate, if one is assigned by then, and recomputes WholeCount.
        this.AttachLevelHandlers();
        this.AttachCategoryHandlers();
        this.AreAllLevelsCheck = new System.Nullable<System.Boolean>(true);
        this.AreAllCategoriesCheck = new System.Nullable<System.Boolean>(true);
        // An empty level list disables the level group box; one or more levels enable it.
        this.IsLevelGroupBoxEnabled = System.Linq.Enumerable.Any<LevelItem>(this.LevelElements);
        // Recomputed once more after all lists and flags are in place, so the count reflects the
        // final state.
        this.UpdateWholeCount();
    }
    public ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel.RelayCommand<ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View.ICloseable> CancelCommand
    {
        get
        {
            // A new command is built on every read. The window passes itself as the ICloseable
            // argument to Cancel.
            return new ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel.RelayCommand<ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View.ICloseable>(this.Cancel);
        }
    }
    public ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel.RelayCommand<ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View.ICloseable> OkCommand
    {
        get
        {
            // Same pattern as CancelCommand, but it routes the ICloseable to Confirm.
            return new ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel.RelayCommand<ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.View.ICloseable>(this.Confirm);
        }
    }
    public System.Collections.Generic.IList<LevelItem> LevelElements
    {
        get
        {
            return this.levelElements;
        }
        set
        {
            this.levelElements = value;
            // The property name raised here comes from StringLookup, so a binding updates only if
            // that looked-up name matches the bound path.
            this.OnPropertyChanged(StringLookup.Get(-502852498));
        }
    }
    public System.Collections.Generic.IList<LevelItem> CategoryElements
    {
        get
        {
            return this.categoryElements;
        }
        set
        {
            this.categoryElements = value;
            this.OnPropertyChanged(StringLookup.Get(-502852542));
        }
    }
    public System.Nullable<bool> AreAllLevelsCheck
    {
        get
        {
            return this.areAllLevelsCheck;
        }
        set
        {
            this.areAllLevelsCheck = value;
            // Copies the delegate into a local before the null check, so the delegate that was
            // tested is the one invoked.
            var handler = this.allLevelsChanged;

            if (handler != null)
            {
                // Passes the stored flag unwrapped as a plain bool, as BoolChangedHandler expects.
                handler.Invoke(this.AreAllLevelsCheck.Value);
            }

            this.OnPropertyChanged(StringLookup.Get(-502852550));
            // Every change of the flag, including the first one from the constructor, recomputes
            // WholeCount and so raises its notification too.
            this.UpdateWholeCount();
        }
    }
    public System.Nullable<bool> AreAllCategoriesCheck
    {
        get
        {
            return this.areAllCategoriesCheck;
        }
        set
        {
            this.areAllCategoriesCheck = value;
            var handler = this.allCategoriesChanged;

            if (handler != null)
            {
                // Mirrors AreAllLevelsCheck: the category delegate gets the new value before
                // PropertyChanged and the recount.
                handler.Invoke(this.AreAllCategoriesCheck.Value);
            }

            this.OnPropertyChanged(StringLookup.Get(-502852590));
            this.UpdateWholeCount();
        }
    }
    public bool IsLevelGroupBoxEnabled
    {
        get
        {
            return this.isLevelGroupBoxEnabled;
        }
        set
        {
            this.isLevelGroupBoxEnabled = value;
            this.OnPropertyChanged(StringLookup.Get(-502852519));
        }
    }
    public int WholeCount
    {
        get
        {
            return this.wholeCount;
        }
        set
        {
            this.wholeCount = value;
            this.OnPropertyChanged(StringLookup.Get(-502852426));
        }
    }
    public string WindowTitle
    {
        get
        {
            return this.windowTitle;
        }
        set
        {
            this.windowTitle = value;
            this.OnPropertyChanged(StringLookup.Get(-502852473));
        }
    }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Signature shared by the two all-checked delegates; it carries only the new bool value.
    /// </summary>
    public delegate void BoolChangedHandler(bool value);
}
internal sealed class ElementSelectionTool : IRunnable
{
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly ISettingApplier settingApplier;
    private readonly IHighlightController highlightController;
    private readonly IFaceSelector faceSelector;
    private Autodesk.Revit.UI.Selection.Selection selection;
    private Autodesk.Revit.DB.Document document;
    public ElementSelectionTool(ISelectionFilterFactory selectionFilterFactory, ISettingApplier settingApplier, IHighlightController highlightController, IFaceSelector faceSelector)
    {
        // The constructor only stores the four services; selection and document remain null after
        // construction.
        this.selectionFilterFactory = selectionFilterFactory;
        this.settingApplier = settingApplier;
        this.highlightController = highlightController;
        this.faceSelector = faceSelector;
    }
}
internal sealed partial class MeshCutter : ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS.IMeshCutter
{
    private readonly IMeshConverter meshConverter;
    private readonly ITriangleSetBuilder triangleSetBuilder;
    private readonly IIdAssigner idAssigner;
    private readonly ITriangleProcessor triangleProcessor;
    private readonly ISpatialIndexFactory spatialIndexFactory;
    private readonly GeometryTool geometryTool;
    private Autodesk.Revit.DB.Document document;
    public MeshCutter(IMeshConverter meshConverter, ITriangleSetBuilder triangleSetBuilder, IIdAssigner idAssigner, ITriangleProcessor triangleProcessor, ISpatialIndexFactory spatialIndexFactory, GeometryTool geometryTool)
    {
        this.meshConverter = meshConverter;
        this.triangleSetBuilder = triangleSetBuilder;
        this.idAssigner = idAssigner;
        this.triangleProcessor = triangleProcessor;
        this.spatialIndexFactory = spatialIndexFactory;
        this.geometryTool = geometryTool;
    }
    public Autodesk.Revit.DB.Mesh GetMeshInsideBorders(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Mesh mesh, System.Collections.Generic.IList<System.Collections.Generic.IList<Autodesk.Revit.DB.Line>> borders, int precision)
    {
        // Copies each border into a new List<Curve>, upcasting every Line, then calls the
        // Curve-list overload. For example, two loops of 4 and 3 lines become two curve lists of 4
        // and 3. Building a List<IList<Curve>> is what picks the other overload, since it cannot
        // convert to IList<IList<Line>> and so cannot re-enter this method. An empty border list
        // is forwarded as an empty list.
        return this.GetMeshInsideBorders(document, mesh, borders.Select(border => (System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>)border.ToList<Autodesk.Revit.DB.Curve>()).ToList<System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>>(), precision);
    }
}
internal sealed partial class ViewSavingTool : IDocumentRefresher
{
    private Autodesk.Revit.UI.UIView uiView;
    /// <summary>
    /// Corner points kept together with the orientation and view state, the members this class
    /// works with.
    /// </summary>
    private System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> corners;
    private Autodesk.Revit.DB.ViewOrientation3D orientation;
    private ViewSavingTool.ViewState state;
    private Autodesk.Revit.DB.View view;
}
internal sealed class RandomNameProvider : INamed
{
    private readonly System.Random random;
    public RandomNameProvider()
    {
        this.random = new System.Random();
    }
    public string Name
    {
        get
        {
            // Each read returns a string from StringLookup; nothing is cached or built from the
            // instance.
            return StringLookup.Get(-502849360);
        }
    }
}
internal sealed partial class RevitApplicationFacade : ResultingSurfaceIoC.Services.IRevitApplicationFacade
{
    private readonly IElementQuery elementQuery;
    private readonly IFaceSelector faceSelector;
    private readonly ResultingSurfaceIoC.Entities.TopElementCleanerNS.ITopElementCleaner topElementCleaner;
    private readonly IViewColorizer viewColorizer;
    private readonly IUnitConverter unitConverter;
    private readonly IApplicationContextProvider applicationContextProvider;
    private readonly IStateResettable stateResettable;
    private readonly ISurfaceSettingsAccessor surfaceSettingsAccessor;
    private readonly ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger;
    private readonly INameProvider nameProvider;
    private readonly IApplicationInitializer2 applicationInitializer;
    private readonly IPreferenceHolder preferenceHolder;
    private readonly IRefreshable2 refreshable;
    private readonly IDocumentTask documentTask;
    private readonly IElementIdValidator elementIdValidator;
    private readonly IFinalizable finalizable;
    private readonly IRunnerFactory runnerFactory;
    private readonly ResultingSurfaceIoC.Entities.SaveDialogNS.ISaveDialog saveDialog;
    private readonly ILockedElementChecker lockedElementChecker;
    private readonly IFeatureToggle featureToggle;
    private readonly SurfaceElementSource surfaceElementSource;
    private readonly IMultilingualTextProvider textProvider;
    private Autodesk.Revit.UI.UIApplication uiApplication;
    private Autodesk.Revit.DB.Document document;
    /// <summary>
    /// Static, so one window reference is shared by every facade instance.
    /// </summary>
    private static System.Windows.Window mainWindow;
    public RevitApplicationFacade(IElementQuery elementQuery, IFaceSelector faceSelector, ResultingSurfaceIoC.Entities.TopElementCleanerNS.ITopElementCleaner topElementCleaner, IViewColorizer viewColorizer, IUnitConverter unitConverter, IApplicationContextProvider applicationContextProvider, IStateResettable stateResettable, ISurfaceSettingsAccessor surfaceSettingsAccessor, ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger, INameProvider nameProvider, IApplicationInitializer2 applicationInitializer, IPreferenceHolder preferenceHolder, IRefreshable2 refreshable, IDocumentTask documentTask, IElementIdValidator elementIdValidator, IFinalizable finalizable, IRunnerFactory runnerFactory, ResultingSurfaceIoC.Entities.SaveDialogNS.ISaveDialog saveDialog, ILockedElementChecker lockedElementChecker, IFeatureToggle featureToggle, SurfaceElementSource surfaceElementSource, IMultilingualTextProvider textProvider)
    {
        this.elementQuery = elementQuery;
        this.faceSelector = faceSelector;
        this.topElementCleaner = topElementCleaner;
        this.viewColorizer = viewColorizer;
        this.unitConverter = unitConverter;
        this.applicationContextProvider = applicationContextProvider;
        this.stateResettable = stateResettable;
        this.surfaceSettingsAccessor = surfaceSettingsAccessor;
        this.logger = logger;
        this.nameProvider = nameProvider;
        this.applicationInitializer = applicationInitializer;
        this.preferenceHolder = preferenceHolder;
        this.refreshable = refreshable;
        this.documentTask = documentTask;
        this.elementIdValidator = elementIdValidator;
        this.finalizable = finalizable;
        this.runnerFactory = runnerFactory;
        this.saveDialog = saveDialog;
        this.lockedElementChecker = lockedElementChecker;
        this.featureToggle = featureToggle;
        this.surfaceElementSource = surfaceElementSource;
        this.textProvider = textProvider;
    }
    public void CreateResultingSurfaceModeless(Autodesk.Revit.UI.UIApplication uiApplication)
    {
        try
        {
            // Order matters: Initialize runs first, then the UIApplication is bound, and only then
            // is the window shown.
            this.Initialize();
            this.SetApplication(uiApplication);
            this.ShowWindow();
        }
        catch (System.Exception)
        {
            // Any exception from the three steps is logged and swallowed, not rethrown. The
            // license provider is then told to cancel for this UIApplication and the executing
            // assembly's path.
            this.logger.AppendLog(StringLookup.Get(-502850052));
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        finally
        {
            // Runs on success and failure alike, so cleanup happens even when the window fails to
            // open.
            this.CleanUp();
        }
    }
    public void OnStartUp(Autodesk.Revit.UI.UIControlledApplication application, bool createRibbon)
    {
        // Services are prepared before the ribbon, handlers and event subscriptions, which come
        // after it.
        this.InitializeServices();

        if (createRibbon)
        {
            this.CreateRibbon(application);
        }

        this.RegisterHandlers();
        // Subscribing follows handler registration, so events raised after this call find the
        // handlers already registered.
        this.SubscribeToEvents();
    }
    public void OnShutDown()
    {
    }
    public void CreateResultingSurfaceWithoutInterface(Autodesk.Revit.UI.UIApplication uiApplication)
    {
        try
        {
            this.Initialize();
            this.SetApplication(uiApplication);
            // Same setup as the modeless path, but the options are fetched directly and the
            // excavation runs with a default type/level result instead of a window.
            ExcavationOptions options = this.GetExcavationOptions();
            this.RunExcavation(options, TypeLevelResult.CreateDefault());
        }
        catch (System.Exception)
        {
            // On failure this path only logs and does not call the license provider's cancel,
            // unlike the modeless path.
            this.logger.AppendLog(StringLookup.Get(-502850052));
        }
        finally
        {
            this.CleanUp();
        }
    }
}
internal sealed class AdjacencyCache : ISessionScope, System.IDisposable
{
    /// <summary>
    /// Maps a uint key to its set of uint neighbours; it is null until Dispose runs.
    /// </summary>
    private System.Collections.Generic.Dictionary<uint, System.Collections.Generic.HashSet<uint>> adjacency;
    private readonly object syncRoot = new object();
    public AdjacencyCache()
    {
    }
    public void Dispose()
    {
        // Dispose swaps in a new empty map rather than clearing the old one, so the instance holds
        // no adjacency sets afterwards.
        this.adjacency = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.HashSet<uint>>();
    }
}
internal sealed class TriangleLineCollector
{
    private readonly System.Collections.Generic.IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> triangles;
    private readonly ResultingSurfaceIoC.Entities.LineNS.IRevitLine line;
    public TriangleLineCollector(ResultingSurfaceIoC.Entities.LineNS.IRevitLine line, System.Collections.Generic.IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> triangles)
    {
        // Stores the caller's line and triangle list references as given.
        this.line = line;
        this.triangles = triangles;
    }
}
internal sealed partial class GroundLineBuilder : LineBuilderBase
{
    private readonly Autodesk.Revit.DB.Document document;
    private System.Collections.Generic.IList<GroundLine> groundLines;
    private readonly ITriangleSetBuilder triangleSetBuilder;
    public GroundLineBuilder(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<System.Collections.Generic.IList<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>> pointLoops, ITriangleSetBuilder triangleSetBuilder)
    {
        // Assigned first because the next call runs while the object is still being built and may
        // read the document.
        this.document = document;
        // The ground lines are built during construction, before triangleSetBuilder is assigned,
        // so it is still null during that call.
        this.groundLines = this.BuildGroundLines(pointLoops);
        this.triangleSetBuilder = triangleSetBuilder;
    }
}
internal sealed class LineGeometryExporter : IExcavationApplier
{
    private readonly ISpatialIndexFactory spatialIndexFactory;
    private Autodesk.Revit.DB.Document document;
    public LineGeometryExporter(ISpatialIndexFactory spatialIndexFactory)
    {
        this.spatialIndexFactory = spatialIndexFactory;
    }
}
internal sealed class SlabShapeProcessor : SlabShapeBase, IExcavationRunner
{
    private readonly IFailureHandler failureHandler;
    private readonly IEnvPointOperations envPointOperations;
    private readonly ILineFactory lineFactory;
    private readonly IPointListSimplifier pointListSimplifier;
    private readonly ITopoSolidEditor topoSolidEditor;
    private readonly ISlabShapeValidator slabShapeValidator;
    private readonly ILineListMerger lineListMerger;
    private readonly ILockedElementChecker lockedElementChecker;
    private readonly DocumentProvider documentProvider;
    private readonly ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger;
    private readonly IApplicationContextFactory applicationContextFactory;
    private Autodesk.Revit.UI.UIApplication uiApplication;
    private Autodesk.Revit.DB.Document document;
    private double elevation;
    public SlabShapeProcessor(IFailureHandler failureHandler, IEnvPointOperations envPointOperations, ILineFactory lineFactory, IPointListSimplifier pointListSimplifier, ITopoSolidEditor topoSolidEditor, ISlabShapeValidator slabShapeValidator, ILineListMerger lineListMerger, ILockedElementChecker lockedElementChecker, DocumentProvider documentProvider, ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger, IApplicationContextFactory applicationContextFactory)
    {
        this.failureHandler = failureHandler;
        this.envPointOperations = envPointOperations;
        this.lineFactory = lineFactory;
        this.pointListSimplifier = pointListSimplifier;
        this.topoSolidEditor = topoSolidEditor;
        this.slabShapeValidator = slabShapeValidator;
        this.lineListMerger = lineListMerger;
        this.lockedElementChecker = lockedElementChecker;
        this.documentProvider = documentProvider;
        this.logger = logger;
        this.applicationContextFactory = applicationContextFactory;
    }
}
internal sealed class EnvLinePairBuilder
{
    private readonly LineGroupSource first;
    private readonly LineGroupSource second;
    private readonly ResultingSurfaceIoC.Entities.LineNS.IRevitLine line;
    private readonly System.Collections.Generic.IList<LineGroupSource> sources;
    public EnvLinePairBuilder(LineGroupSource first, LineGroupSource second)
    {
        this.first = first;
        this.second = second;
        // Built from the fields just assigned, so the list holds first then second in that order.
        this.sources = new System.Collections.Generic.List<LineGroupSource>() { this.first, this.second };
        // The line runs from first's point to second's point, so swapping the constructor
        // arguments reverses its direction.
        this.line = new ResultingSurfaceIoC.Entities.LineNS.EnvLine(this.first.GetPoint(), this.second.GetPoint());
    }
}

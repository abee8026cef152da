/*
 * Builds one Unity container for the whole process, maps each service interface (and the two
 * abstract bases MeshElementProviderBase and StorageBase) to the class built for it, and disposes
 * that container on request. The private constructor runs only through the Lazy field, so the
 * first access to the locator creates the container and registers every mapping in one step.
 * Registrations are never added after that. Types given a container-controlled lifetime share one
 * instance for as long as the container lives. All other types get a new instance each time they
 * are resolved or injected. DisposeContainer is the only public member, and it ends the container
 * that every resolve goes through.
 */
using System;
using Microsoft.Practices.Unity;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MeshToSolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.SlopePathNS.SlopePathLineIntersectorNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Sealed, with a private constructor, so the instance made by LAZY is the only one that can exist;
/// code outside the class can neither create nor subclass it.
/// </summary>
internal sealed class ServiceLocator
{
  /// <summary>
  /// A Lazy&lt;T&gt; built from a factory alone uses thread-safe execution-and-publication mode. If
  /// two threads read Value at the same moment, the factory still runs once and both get the same
  /// locator. The locator is created on the first read of Value, not when the type loads.
  /// </summary>
  private static readonly Lazy<ServiceLocator> LAZY = new Lazy<ServiceLocator>(() => new ServiceLocator());
  /// <summary>
  /// Readonly and set once in the constructor, so every member of the class works on the same
  /// container. That container owns every shared instance it creates.
  /// </summary>
  private readonly IUnityContainer _IUnityContainer;

  /// <summary>
  /// Only the factory passed to LAZY calls this constructor, so it runs at most once.
  /// </summary>
  private ServiceLocator()
  {
    _IUnityContainer = new UnityContainer();
    // Registration happens inside the constructor, so the container is fully filled before
    // LAZY.Value hands it out. No caller can ever see it partly registered.
    RegisterTypes();
  }

  /// <summary>
  /// Passes the request straight to the container. For example, Resolve&lt;ITopoManager&gt;()
  /// builds a ContourPreviewTool the first time and returns that same object afterwards, because
  /// its lifetime is container-controlled. Unity fills that object's constructor parameters from
  /// the same mappings. Being private, this method can only be called from inside this class.
  /// </summary>
  private T Resolve<T>()
  {
    return _IUnityContainer.Resolve<T>();
  }


  /// <summary>
  /// Reading LAZY.Value creates the locator if nothing has done so yet. A first call here therefore
  /// builds and registers the whole container and then disposes it straight away. Lazy keeps the
  /// same instance afterwards, so later calls reach that already disposed container and never a new
  /// one.
  /// </summary>
  public static void DisposeContainer()
  {
    // Disposing the Unity container also disposes the IDisposable instances it holds under
    // ContainerControlledLifetimeManager, so shared services are torn down here.
    LAZY.Value._IUnityContainer.Dispose();
  }


  /// <summary>
  /// Each key is an interface or abstract base that consumers ask for, and each value is the class
  /// Unity builds for it. Unity looks up a type's dependencies when it is resolved, not when it is
  /// registered, so the order of these lines need not follow dependency order. Registering the same
  /// type again without a name replaces its earlier mapping.
  /// </summary>
  private void RegisterTypes()
  {
    // RegisterType returns the container, which lets the whole chain run on one expression. Every
    // container-controlled entry gets its own new ContainerControlledLifetimeManager, because one
    // manager object holds the single instance of exactly one registration and cannot be shared.
    // For example, every consumer of IInterfaceManager gets the same UserInterfaceManager. Two
    // consumers of ISurfaceFactory, which uses the default transient lifetime, get two separate
    // SelectedTopographySurfaceResolver objects. A shared service keeps the transient objects
    // injected when it was first built for the container's whole life. So a transient type used
    // inside a singleton, such as ITopoPointEditor's dependencies, behaves as shared through that
    // path.
    _IUnityContainer.RegisterType<ISelectionFilterFactory, SelectionFilters>(new ContainerControlledLifetimeManager())
      .RegisterType<ISurfaceFactory, SelectedTopographySurfaceResolver>()
      .RegisterType<IRunnable, TaskRunner>()
      .RegisterType<ISurfaceUpdater, TopographyEditWorkflow>()
      .RegisterType<IInterfaceManager, UserInterfaceManager>(new ContainerControlledLifetimeManager())
      .RegisterType<IGeometryResolver, DirectShapeFactory>(new ContainerControlledLifetimeManager())
      .RegisterType<IGuidHolder, MarkStorage>()
      .RegisterType<IRectangleIndexer, RectangleIndexer>(new ContainerControlledLifetimeManager())
      .RegisterType<IToleranceSettings, PointOffset>(new ContainerControlledLifetimeManager())
      .RegisterType<ITopoPointEditor, TopographyPointEditor>(new ContainerControlledLifetimeManager())
      .RegisterType<IEditorContext, ToolState>(new ContainerControlledLifetimeManager())
      .RegisterType<IPanelHost, ToolPanel>(new ContainerControlledLifetimeManager())
      .RegisterType<IModeSwitcher, StepViewFactory>(new ContainerControlledLifetimeManager())
      .RegisterType<IFlagProvider, FlagProvider>()
      .RegisterType<IToolLifecycle, ToolLifecycle>(new ContainerControlledLifetimeManager())
      .RegisterType<IRegistryManager, RegistrySettingsManager>()
      .RegisterType<IViewOpener, RegistryPathHandler>()
      .RegisterType<IToolStateMachine, ToolStateMachine>(new ContainerControlledLifetimeManager())
      .RegisterType<IPointPicker2, ScreenToModelConverter>()
      .RegisterType<IPointProjector, PointProjector>()
      .RegisterType<IElementSelector, ElementSelector>()
      .RegisterType<IPropertyBinder, ToolModeController>(new ContainerControlledLifetimeManager())
      .RegisterType<IUnitConverter, UnitConverter>(new ContainerControlledLifetimeManager())
      .RegisterType<ITransactionHandler, FailureHandlingController>(new ContainerControlledLifetimeManager())
      .RegisterType<IDialogHost, DialogHost>(new ContainerControlledLifetimeManager())
      .RegisterType<IDirectionProjector, DirectionProjector>()
      .RegisterType<ITopoPointManager, TopoPointManager>(new ContainerControlledLifetimeManager())
      .RegisterType<IPolylineBuilder, HighlightController>(new ContainerControlledLifetimeManager())
      .RegisterType<IPointCollector, BorderPointFinder>()
      .RegisterType<IEdgeSampler, PathPointProvider>()
      .RegisterType<ITopoManager, ContourPreviewTool>(new ContainerControlledLifetimeManager())
      .RegisterType<IWorkflowSteps, CursorIdleWatcher>(new ContainerControlledLifetimeManager())
      .RegisterType<IAppStateReset, AppStateReset>()
      .RegisterType<IElementListManager, MoveElementsCommand>()
      .RegisterType<IRegionEditor, ShapeEditPreview>()
      .RegisterType<IPlaneConsumer, PlaneIntersector>(new ContainerControlledLifetimeManager())
      .RegisterType<INavigator, Navigator>()
      .RegisterType<ITopoPointFilter, TopoPointFilter>(new ContainerControlledLifetimeManager())
      .RegisterType<ILineSearcher, NearestLineFinder>(new ContainerControlledLifetimeManager())
      .RegisterType<ITopoPointProvider, SketchLineService>(new ContainerControlledLifetimeManager())
      .RegisterType<ISegmentBuilder, ConnectedEdgeGrouper>()
      .RegisterType<IPolylineSampler, MeshContourExtractor>()
      .RegisterType<IPairStateProvider, PlacementCommandRunner>()
      .RegisterType<IEntryPointSetter, PointMarkerTool>()
      .RegisterType<IProgressReporter, ProgressReporter>(new ContainerControlledLifetimeManager())
      .RegisterType<IAddinState, TopographyEditWorkflow2>()
      .RegisterType<IRTreeXYZComparer, RTreeXYZComparer>()
      .RegisterType<IAppCommand, EditLinesCommand>()
      .RegisterType<IAppInitializer2, TopographyUpdateRegistrar>()
      .RegisterType<IFamilyInserter, LineFamilyInserter>()
      .RegisterType<ISlopePathLineIntersector, SlopeIntersector>()
      .RegisterType<ITopoSurfaceBuilder, SlopeProfileBuilder>()
      .RegisterType<ITopoPointSink, ListPool>(new ContainerControlledLifetimeManager())
      .RegisterType<ILocalizer, VersionInfoProvider>()
      .RegisterType<IIdleHandler, AddLinesCommand>()
      .RegisterType<ICurveLengthCalculator, TopographyCurveIntersector>()
      .RegisterType<ITopoEditor, TopographyCurveTool>()
      .RegisterType<IStartupHandler, StartupHandler>()
      .RegisterType<ISegmentSmoother, LineDeduplicator>()
      .RegisterType<ICurveOrderer, CurveChainBuilder>()
      .RegisterType<IElementCollector4, CurveExtractor>(new ContainerControlledLifetimeManager())
      .RegisterType<IPointResolver, SurfaceResolver>()
      .RegisterType<IAppClosingHandler, AppClosingHandler>()
      .RegisterType<IMeshGeometryReader, MeshSimplifier>()
      .RegisterType<IReferenceComparer, ReferenceComparer>()
      .RegisterType<IElementSelector, ElementSelector>()
      .RegisterType<ISubFaceGroups, ReferenceLoopBuilder>()
      .RegisterType<IFaceSelector, ReferenceHandlerFactory>()
      .RegisterType<ICurveExtractor, CurveExtractorService>(new ContainerControlledLifetimeManager())
      .RegisterType<IConsumerLookup, ReferenceTargetResolver>(new ContainerControlledLifetimeManager())
      .RegisterType<ISubReferenceProvider, ReferenceGroupCache>(new ContainerControlledLifetimeManager())
      .RegisterType<IHighlighter, ReferenceHighlighter>(new ContainerControlledLifetimeManager())
      .RegisterType<ICurveIntersector, CurveSampler>()
      .RegisterType<ITopoFailurePreProccesors, TopoFailurePreProccesors>()
      .RegisterType<IPointsOutsideTheBoundaryMessage, PointNotInTopoBoundary>()
      .RegisterType<ISurfaceCloner, SurfaceRegenerator>()
      .RegisterType<IElementPairHandler, OverrideCopier>()
      .RegisterType<ISurfaceMerger, SurfaceChildCopier>(new ContainerControlledLifetimeManager())
      .RegisterType<ISurfaceBinder, PadViewOverrideManager>()
      .RegisterType<ISurfaceModifier, TopographyEditService>(new ContainerControlledLifetimeManager())
      .RegisterType<IEditCommandRunner, UndoRedoManager>()
      .RegisterType<IViewNavigator, ViewNavigator>()
      .RegisterType<IWindowLocationProvider, WindowLocationProvider>()
      .RegisterType<ITopoSimplifier, TopographySimplifier>()
      .RegisterType<IMeshToSolidCreator, MeshToSolidConverter>()
      .RegisterType<ITopoBordersAnalyser, TopographyBorderAnalyser>()
      .RegisterType<IViewCleaner, ViewOverrideCommand>()
      .RegisterType<IElementIdentifier, EntityStorageSchema>()
      .RegisterType<IThinRestorable, UltimateTopographyEditTool.Entities.ThinLinesManager.ThinLinesManager>()
      .RegisterType<IChangeTracker, ChangeTracker>()
      .RegisterType<IFaceTransformer, TriangleSegmenter>()
      .RegisterType<IPathGrouper, SpatialItemOperations>()
      .RegisterType<IFaceFinder, GeometryFaceCollector>()
      .RegisterType<IElementBinder, ElementCollector>(new ContainerControlledLifetimeManager())
      .RegisterType<IFaceGroupBuilder, FaceAdjacency>()
      .RegisterType<IActionApplier, PointEditCommand>()
      .RegisterType<IPointSource, PointPickCommand>()
      .RegisterType<IProfileBuilder, ProfileBuilder>()
      .RegisterType<IPointPicker, PointPicker>(new ContainerControlledLifetimeManager())
      .RegisterType<IViewProcessor, SketchPlaneCache>(new ContainerControlledLifetimeManager())
      .RegisterType<IAppStartup, AppStartup>()
      .RegisterType<IPhaseControl, KeyInterceptionToggle>(new ContainerControlledLifetimeManager())
      .RegisterType<IAppInitializerLegacy, FaceSelectionController>()
      .RegisterType<IFaceCollector, FaceGroupingService>()
      .RegisterType<ISurfaceFaceLinker, FaceElevationSampler>()
      .RegisterType<IToolEventHandler, SketchPlaneViewManager>(new ContainerControlledLifetimeManager())
      .RegisterType<IRefreshable2, FallbackToolState>()
      .RegisterType<ISurfaceValidator, PointDistanceValidator>()
      .RegisterType<IGeometryAnchor, LineRubberBandTool>()
      .RegisterType<IViewChangeManager, ViewChangeManager>(new ContainerControlledLifetimeManager())
      .RegisterType<ISecondaryAccessor, DocumentDataAccessor>()
      .RegisterType<IQueryAccessor, SettingsStore>()
      .RegisterType<IDocumentSnapshot, DocumentSnapshot>(new ContainerControlledLifetimeManager())
      .RegisterType<IStateStore, StateStore>()
      .RegisterType<IUnitAccessor, UnitAccessor>()
      .RegisterType<IDocumentStorage, DocumentStorage>()
      .RegisterType<IPayloadAccessor, DocumentStateAccessor>()
      .RegisterType<IOptionAccessor, StoredDataProvider>()
      .RegisterType<IMessageDisplay, MessageDisplay>(new ContainerControlledLifetimeManager())
      .RegisterType<IRecordProvider, LinkedGeometryReader>()
      .RegisterType<IGeometryReader, ElementGeometryReader>()
      .RegisterType<IElementGeometryReader, FaceGroupBuilder>()
      .RegisterType<MeshElementProviderBase, TopographyMeshElementProvider>()
      .RegisterType<StorageBase, StorageFilterProvider>()
      .RegisterType<ICurveMatcher, CurveDuplicateFilter>()
      .RegisterType<IFaceMapper, FaceTransformMatcher>()
      .RegisterType<IFeatureAvailability, LicenseChecker>()
      .RegisterType<IAppInitializer, FilterWindowCommand>()
      .RegisterType<IDocumentValidator, BorderHeightSolver>()
      .RegisterType<IReferenceRegistry, ReferenceCache>(new ContainerControlledLifetimeManager())
      .RegisterType<ISelectionFilter2, InsertCadLayersCommand>()
      .RegisterType<IFilterFactory, ExtensibleStorageElementFilter>()
      .RegisterType<IReferencePicker, ReferencePicker>(new ContainerControlledLifetimeManager())
      .RegisterType<IStringLocalizer, LocalizedTextProvider>(new ContainerControlledLifetimeManager())
      .RegisterType<IDocumentOperator, PointImportCommand>()
      .RegisterType<IAddinRegistrar, TopographyEditCommand>();
  }
}

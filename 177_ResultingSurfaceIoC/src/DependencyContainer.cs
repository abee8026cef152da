/*
 * Builds a single Unity dependency-injection container for the surface tool and maps each
 * abstraction (interface or base class) to the concrete class that the container creates when that
 * abstraction is requested. The static Lazy field creates the only DependencyContainer instance
 * the first time its Value is read. The private constructor then creates the Unity container and
 * fills it through RegisterTypes, so every mapping exists before any Resolve call can run. The two
 * Resolve overloads are private, so only code inside DependencyContainer can ask the container for
 * objects. DisposeContainer ends the container's life and releases the shared instances it holds.
 */
using System;
using Microsoft.Practices.Unity;
using ResultingSurfaceIoC.Services;
using ResultingSurfaceIoC.Entities.SaveDialogNS;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.ResourceFactoryNS;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Entities.ConnectedFaceCollectorNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names


/// <summary>
/// Класс контейнера для управления зависимостями и внедрениями классов в проекте.
/// </summary>
internal sealed partial class DependencyContainer {
    /// <summary>
    /// Интерфейс контейнера unity.
    /// </summary>
    private readonly IUnityContainer _container;

    /// <summary>
    /// Единственный экземпляр класса-контейнера в программе.
    /// </summary>
    private static readonly Lazy<DependencyContainer> lazy = new Lazy<DependencyContainer>(() => new DependencyContainer());

    /// <summary>
    /// Сервис счётчика.
    /// </summary>
    private static ICounterService _counterService;



    /// <summary>
    /// Конструктор класса.
    /// </summary>
    private DependencyContainer() {
        // Each DependencyContainer gets its own UnityContainer. The constructor is private and is
        // called only from the Lazy factory, so the program has a single container. Lazy's default
        // thread-safe mode runs that factory once even when several threads read Value at the same
        // moment.
        _container = new UnityContainer();
        // Registration runs inside the constructor, before the Lazy value is published, so no
        // caller can reach a half-filled container. Moving this call out of the constructor would
        // let a Resolve run before its mappings exist, and Unity would then fail to build
        // interface types it has no mapping for.
        RegisterTypes();
    }



    /// <summary>
    /// Метод освобождения ресурсов контейнера.
    /// </summary>
    public static void DisposeContainer() {
        // Reading Value also creates the instance if nothing has created it yet. In that case the
        // whole container and all its registrations are built here, just before they are disposed.
        var instance = lazy.Value;
        // Disposal happens only when the held container implements IDisposable. Disposing a Unity
        // container also disposes the IDisposable objects kept by its
        // ContainerControlledLifetimeManager registrations, such as the logger or unit formatter
        // singletons if they implement IDisposable.
        if (instance?._container is IDisposable container)
            container.Dispose();
    }



    /// <summary>
    /// Метод для получения экземпляра - необходимо явное указание абстракции.
    /// </summary>
    /// <typeparam name="T"> Тип абстракции. </typeparam>
    private T Resolve<T>() {
        // Unity looks up the unnamed registration for T and builds the mapped class, resolving
        // that class's constructor dependencies through the same container. Mappings registered
        // without a lifetime manager give a new object on each call. Mappings registered with
        // ContainerControlledLifetimeManager give the same object each time. For example, two
        // calls for IElementTracker return one shared ElementTracker, while two calls for
        // INeighborFinder return two separate LineResolver objects.
        return _container.Resolve<T>();
    }


    /// <summary>
    /// Метод для получения именованного экземпляра - необходимо явное указание абстракции и строкового номера.
    /// </summary>
    /// <typeparam name="T"> Тип абстракции. </typeparam>
    private T Resolve<T>(string str) {
        // The lookup key is the pair of type T and the name, so the same name string can select
        // different classes for different types. The name produced by
        // ResourceStrings.GetString(81267505) gives TriangleProcessingPipeline for ITriangleFilter
        // and MeshTriangleProcessor for ITriangleNormalizer. ITriangleFilter has only named
        // registrations, so it must be resolved through this overload with one of its two names.
        return _container.Resolve<T>(str);
    }


    /// <summary>
    /// Метод регистрации экземпляров классов конструкторами.
    /// </summary>
    private void RegisterTypes() {
        // Each RegisterType returns the container, which lets the calls chain into one expression.
        // A mapping without a lifetime manager is transient, and a mapping with
        // ContainerControlledLifetimeManager becomes a singleton owned by this container.
        // Registering the same type with the same name again replaces the earlier mapping.
        // INewLogger appears twice with identical settings, so the later entry is the one in
        // effect. ITriangleRefiner2 and ITriangleNormalizer each have an unnamed and a named
        // mapping to the same class, so both overloads of Resolve give that class. The
        // IniViewStateProvider pair is written with full namespaces, so the mapping uses exactly
        // those types even where a using directive would make another type of the same name
        // visible. When adding a registration, choose the lifetime carefully, because changing a
        // transient mapping to a singleton makes every consumer share one object's state.
        _container
            .RegisterType<IElementCollector, SurfaceTriangulationService>()
            .RegisterType<INeighborFinder, LineResolver>()
            .RegisterType<ISurfaceCreator, SurfaceBuilder2>()
            .RegisterType<SurfaceBuilderBase, HostObjectSurfaceBuilder>()
            .RegisterType<ISurfaceSource, TopographyMeshConverter>()
            .RegisterType<PointSampler, GridPointSampler>()
            .RegisterType<TriangleBuilderBase, TriangleGenerator>()
            .RegisterType<ISpatialPointQuery, PointProximityIndex>()
            .RegisterType<ITriangleCreator, ArcTriangleGenerator>()
            .RegisterType<IElementWriter, TrianglePointAdjuster>()
            .RegisterType<TriangleFilter2, ResultingSurfaceBuilder>()
            .RegisterType<ISurfaceRunner, TopographySurfaceBuilder>()
            .RegisterType<IElementTracker, ElementTracker>(new ContainerControlledLifetimeManager())
            .RegisterType<ITriangleRefiner2, TriangleIntersector2>()
            .RegisterType<ITriangleRefiner2, TriangleIntersector2>(ResourceStrings.GetString(81267517))
            .RegisterType<HighlightSettings, TopographyEditWindowController>(new ContainerControlledLifetimeManager())
            .RegisterType<IElementSelectionFilter, CategoryElementSelector>()
            .RegisterType<IMeshLineExtractor, MeshLineExtractor>()
            .RegisterType<INewLogger, LoggerWindowController>(new ContainerControlledLifetimeManager())
            .RegisterType<IScopedOperation, GraphEdgeSet>()
            .RegisterType<ITriangleExporter, SurfaceFileStore>()
            .RegisterType<IMeshDataSource, MeshDataSource>()
            .RegisterType<ILineFactory, EnvLineFactory>(new ContainerControlledLifetimeManager())
            .RegisterType<IElementSession, LineLookupCache>()
            .RegisterType<LineSplitter, LineSplitter3>()
            .RegisterType<ILineOffsetter, LineMerger>()
            .RegisterType<IApplicationInitializer, ExportBatchRunner>()
            .RegisterType<IItemSubmitter, ResultsPresenter>()
            .RegisterType<TriangleReaderBase, TriangleLoader>()
            .RegisterType<ISpatialIndexBuilder, SpatialIndexBuilder>()
            .RegisterType<ISurfaceBuilderBatch, ExcavationSurfaceBuilder>()
            .RegisterType<IClauseMatcher, TriangleValidator>()
            .RegisterType<ITriangulator, RevitTriangulator>()
            .RegisterType<ITriangleRefiner, GeometryCleaner>()
            .RegisterType<ILineSource, SharedEdgeFinder>()
            .RegisterType<ITriangleOffsetter, SurfaceTriangleBuilder>()
            .RegisterType<IConnectedFaceCollector, FaceGroupCollector>()
            .RegisterType<ITriangleNormalizer, MeshTriangleProcessor>()
            .RegisterType<ITriangleNormalizer, MeshTriangleProcessor>(ResourceStrings.GetString(81267505))
            .RegisterType<IMeshConverter, TriangleMeshConverter>()
            .RegisterType<IGroupSubdivider, RevitLineOffsetter>()
            .RegisterType<IPartitioner, ProcessorPartitioner>(new ContainerControlledLifetimeManager())
            .RegisterType<ISolidProvider, SolidCollector>()
            .RegisterType<ElementProcessorBase, GeometryLoader>()
            .RegisterType<IViewColorizer, ViewGraphicsOverrides>(new ContainerControlledLifetimeManager())
            .RegisterType<ITopElementCleaner, SurfaceElementCleaner>()
            .RegisterType<ITopographyConverter, TopographyTriangleExtractor>()
            .RegisterType<IViewNameResolver, DxfExporter>()
            .RegisterType<IEntityFactory, EntityFileReader>()
            .RegisterType<IVisibilityController, DirectShapeWriter>()
            .RegisterType<ICurveLoopBuilder, RevitSurfaceBuilder>()
            .RegisterType<ITriangleBuilder, SurfaceTriangulator>()
            .RegisterType<IViewFactory, DetailViewCreator>()
            .RegisterType<IElementExtractor, FilledRegionCreator>()
            .RegisterType<IResourceFactory, ResourcePathFactory>()
            .RegisterType<IVersionLabel, TempFileLocator>()
            .RegisterType<IEnvTransformer, SurfaceTransformer>()
            .RegisterType<ITriangleProcessor, StartProjectSession>()
            .RegisterType<ITriangleFilter, TriangleProcessor>(ResourceStrings.GetString(81267461))
            .RegisterType<ITriangleFilter, TriangleProcessingPipeline>(ResourceStrings.GetString(81267505))
            .RegisterType<ITriangulationService, TriangleSurfaceBuilder>()
            .RegisterType<ILineSimplifier, LineSplitter2>()
            .RegisterType<LinePointExtractor, CurvePointExtractor>()
            .RegisterType<ILineLoopGrouper, PathWalker>()
            .RegisterType<LoopBuilder, TriangleGrouper>()
            .RegisterType<GeometryHelper, ConnectivityResolver>()
            .RegisterType<ISettingsStore, SettingsFactory>()
            .RegisterType<IUnitFormatter, UnitConverter>(new ContainerControlledLifetimeManager())
            .RegisterType<ISessionProvider, ElementSelectionCommand>()
            .RegisterType<IElementPicker, ElementPicker>()
            .RegisterType<IResultApplier, SettingsHolder>(new ContainerControlledLifetimeManager())
            .RegisterType<IPressKey, KeyPressSender>()
            .RegisterType<ElementFactoryBase, ElementWrapperFactory>()
            .RegisterType<IDocumentHandler, ViewSnapshot>()
            .RegisterType<UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS.IIniViewStateProvider, UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS.IniViewStateProvider>()
            .RegisterType<WorkflowBase, HighlightWorkflow>()
            .RegisterType<IElementDisplay, HighlightManager>(new ContainerControlledLifetimeManager())
            .RegisterType<EditCommandBase, ItemListPresenter>(new ContainerControlledLifetimeManager())
            .RegisterType<SelectionManager, ViewSelectionManager>()
            .RegisterType<ElementCollector, ModelElementCollector>()
            .RegisterType<PointPickerBase, ViewPointPicker>()
            .RegisterType<IViewCoordinateTransformer, ViewCoordinateTransformer>()
            .RegisterType<IScope, TriangleInterceptionToggle>(new ContainerControlledLifetimeManager())
            .RegisterType<INewLogger, LoggerWindowController>(new ContainerControlledLifetimeManager())
            .RegisterType<ICounterService, CounterTracker>(new ContainerControlledLifetimeManager())
            .RegisterType<IRevitExternalCommand, SelectionCommand>(new ContainerControlledLifetimeManager())
            .RegisterType<ITriangleStitcher, TriangleMerger>(new ContainerControlledLifetimeManager())
            .RegisterType<ITriangleCleaner, DuplicateTriangleRemover>()
            .RegisterType<IMeshCutter, SurfaceMeshCutter>()
            .RegisterType<IBuilderFactory, CommandAvailabilityChecker>()
            .RegisterType<IStartupHandler, RibbonRegistration>()
            .RegisterType<ICacheReset, RegistryToolLauncher>()
            .RegisterType<ICurrentProvider, RegistryModeStore>()
            .RegisterType<IEnableState, ConfirmExitCommand>()
            .RegisterType<ITriangleRelation, LineTriangleGrouper>()
            .RegisterType<IInitializable, WallTypeFailureChecker>()
            .RegisterType<ISurfaceSlicer, TriangulationBuilder>()
            .RegisterType<IEdgeExtractor, BorderLineExtractor>()
            .RegisterType<IElementRemoval, DeletionFeasibilityChecker>()
            .RegisterType<ILineResolver, RevitLineSource>(new ContainerControlledLifetimeManager())
            .RegisterType<IReleasable, DirtyState>()
            .RegisterType<ITriangleMerger, TriangleSurfaceCalculator>()
            .RegisterType<ITriangleNeighborFinder, TriangleSplitter>()
            .RegisterType<LineProvider, TriangleOutlineBuilder>()
            .RegisterType<IListMerger, PointDeduplicator>()
            .RegisterType<ISaveDialog, DefaultSaveDialog>()
            .RegisterType<ITriangleAdjacency, TriangleComparer>()
            .RegisterType<ITriangleBuilder2, TriangleBuilder2>()
            .RegisterType<ITriangleLineClipper, TriangleFilter>()
            .RegisterType<TriangleIntersector, ParallelTriangleBuilder>()
            .RegisterType<ILineFlattener, SurfaceLineBuilder2>()
            .RegisterType<ILineMerger, LineDeduplicator>()
            .RegisterType<IApplyGate, ElementDeletionProbe>()
            .RegisterType<IRevitCommandState, RevitVersionGate>(new ContainerControlledLifetimeManager())
            .RegisterType<IElementRemover, ElementCutRemover>()
            .RegisterType<ICleanup, WallTypeFailureCommand>()
            .RegisterType<ElementExclusionChecker, SchemaEntityFilter>()
            .RegisterType<ICommitter, MaterialWhitener>()
            .RegisterType<ITriangleConverter, TriangleBuilder3>()
            .RegisterType<ITranslator, TranslationProvider>(new ContainerControlledLifetimeManager())
            .RegisterType<IRevitApplicationFacade, ResultingSurfaceFacade>(new ContainerControlledLifetimeManager())
            ;
    }
}

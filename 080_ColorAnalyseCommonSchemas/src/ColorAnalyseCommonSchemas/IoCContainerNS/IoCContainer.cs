/*
 * Builds one Unity container for the whole process on first use and maps each internal service
 * interface to the class that implements it. Callers reach services only through the static
 * ResolveMain. Its first call runs the lazy factory, whose private constructor creates the
 * container and runs RegisterTypes before any Resolve. Registrations given a
 * ContainerControlledLifetimeManager hand every caller one shared instance. The rest build a new
 * object on each resolve. The container sits in a static lazy field, so those shared instances,
 * and any state they hold, live as long as that static instance does.
 */
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.RevitFacadeNS;
using System;
using Unity;
using Unity.Lifetime;

namespace ColorAnalyseCommonSchemas.IoCContainerNS {
    public class IoCContainer {
        /// <summary>
        /// The one Unity container owned by the lazy instance; every registration and every
        /// resolution goes through it.
        /// </summary>
        private readonly IUnityContainer _container;

        /// <summary>
        /// Private, so the only instance is the one the Lazy factory creates. Registration runs
        /// here, so every mapping is in place before the first ResolveMain can resolve anything.
        /// </summary>
        private IoCContainer() {
            _container = new UnityContainer();
            RegisterTypes();
        }

        // Ленивая инициализация
        private static readonly Lazy<IoCContainer> _instance = new Lazy<IoCContainer>(() => new IoCContainer());
        /// <summary>
        /// The first call forces the Lazy value, which builds and registers the container, then
        /// resolves T. The Lazy uses its default thread-safe mode, so concurrent first calls still
        /// build a single container. Resolving an interface with no mapping here, such as
        /// IMeshColorMapper, fails inside Unity with a ResolutionFailedException.
        /// </summary>
        public static T ResolveMain<T>() => _instance.Value._container.Resolve<T>();

        /// <summary>
        /// Each service type gets exactly one mapping. Registering the same type again would
        /// replace the earlier mapping, so a new service needs its own interface. A
        /// container-controlled type keeps the dependencies it got when first built, even when
        /// those are registered as transient.
        /// </summary>
        private void RegisterTypes() {
            // Container-controlled: one ColorSchemeApplier is built on its first resolve and then
            // shared by every later resolver.
            _container.RegisterType<IEnvRangeApplier, ColorSchemeApplier>(new ContainerControlledLifetimeManager());
            // No lifetime manager, so each resolve returns a fresh AnalysisRunner that shares no
            // instance state with earlier ones.
            _container.RegisterType<IAnalysisStarter, AnalysisRunner>();
            _container.RegisterType<IContextProvider, AnalysisCommandHandler>();
            _container.RegisterType<IApplicationCheck, ServiceAdapter>();
            _container.RegisterType<IOptionsProvider, DefaultSchemaProvider>();
            _container.RegisterType<IMultilangTranslator, MultiLangManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IReferenceResolver, DefaultLegendPresenter>();
            _container.RegisterType<IElementCollector, LevelRangeFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEnvRangeStore, ProjectGuidHolder>();
            _container.RegisterType<IEnvRangeRepository, AnalysisRangeProvider>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAnalysisRunner, KeyPressHandler>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IColorPaletteProvider, RangeSchemaCollection>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDuplicateNameResolver, AnalysisSchemeExporter>();
            _container.RegisterType<IMessageSink, DefaultProvider>();
            _container.RegisterType<IItemReceiver, SchemaSetupContext>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISelectionFilterFactory, SelectionFilterFactory>();
            _container.RegisterType<IRefreshable, ToolbarButtonHandler>();
            _container.RegisterType<IPressKey, PressKeySimulator>();
            // Maps an abstract base class rather than an interface; each resolve of RangeBase
            // yields a new RangeAdapter.
            _container.RegisterType<RangeBase, RangeAdapter>();
            _container.RegisterType<IColoredMeshMapper, ElevationShapeGrouper>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IViewSetup, TriangleRangeStore>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IMaterialsManager, MaterialsManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IDefaultMaterialManager, DefaultMaterialManager>();
            _container.RegisterType<IAnalysisRecordsJournal, AnalysisRecordsJournal>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ITessellationProcessor, TessellatedFaceBuilder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IEnvRangeCommand, ColorSchemeUpdater>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IGeometryProvider, TopographySurfaceBuilder>();
            _container.RegisterType<IAnalysisColorMapper, AnalysisColorMapper>();
            _container.RegisterType<IElementFilterProvider, StorageSchemaFilter>();
            _container.RegisterType<IParametersManager, ParameterManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRecordFactory, RecordsJournalHandler>();
            _container.RegisterType<IRangeCalculator, LegendRangeBuilder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAnalysisRecordStore, AddInIdentity>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRecordReader, DefaultAnalysisCommand>();
            _container.RegisterType<IViewHandler, CategoryFilterLookup>();
            _container.RegisterType<IPanelProvider, ViewPreviewer>();
            _container.RegisterType<ISessionFactory, ParameterRegistrar>();
            _container.RegisterType<IAnalysisValueProvider, GeometryCalculator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IElementParameterSetter, SharedParameterProvider>();
            _container.RegisterType<IInitialSchemaStorage, SchemaStorage>();
            _container.RegisterType<IDocumentCleaner, SchemaInitializer>();
            _container.RegisterType<IEnvRangeMerger, EnvRangeSchemaHolder>();
            _container.RegisterType<INameListPresenter, ExternalAnalysisHandler>();
            _container.RegisterType<IElementFilterSource, StorageFilterProvider>();
            _container.RegisterType<IFlagProvider, ContainerAwareProvider>();
            _container.RegisterType<IRevitUpdater, AnalysisRecordUpdater>();
            _container.RegisterType<IDocumentInitializer, SchemaGuidBinding>();
            _container.RegisterType<IViewApplier, AnalysisViewProvider>();
            _container.RegisterType<IConfigHolder, ViewChangedHandler>();
            _container.RegisterType<IAvailabilityCheck, RangeSettingsHolder>();
            _container.RegisterType<IDefaultTemplateProvider, ViewPlanFilterProvider>();
            _container.RegisterType<IStringTransformer, ViewModelBaseHelper>();
            _container.RegisterType<IExporterFactory, ExporterFactory>();
            _container.RegisterType<IVisibleElementsCollector, VisibleElementCollector>();
            _container.RegisterType<IDocumentProcessor, LegendRenderer>();
            _container.RegisterType<IElementSelector, ElementSelector>();
            _container.RegisterType<IEnabledCheck, ColorSchemeCreator>();
            // The facade is shared too. Like every container-controlled entry, it is created
            // lazily on its first resolve, not at registration.
            _container.RegisterType<IRevitFacade, AnalysisFacade>(new ContainerControlledLifetimeManager());
        }
    }
}

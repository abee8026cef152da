/*
 * Holds the add-in's one Unity container and maps internal interfaces and base types to their
 * implementation classes. The container is built lazily on the first ResolveMain call. The private
 * constructor creates it and runs RegisterTypes before anything can be resolved. Mappings given a
 * ContainerControlledLifetimeManager return one shared instance for the life of the container. The
 * other mappings return a new object on every resolve. Public wrappers and test commands reach it
 * through ResolveMain.
 */
using System;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.RevitFacadeNS;
using Microsoft.Practices.Unity;

namespace ColorAnalyseCommonSchemas.IoCContainerNS
{
    public class IoCContainer
    {
        /// <summary>
        /// Owned by this object and never exposed, so singleton lifetimes are scoped to this single
        /// container.
        /// </summary>
        private readonly IUnityContainer _unityContainer;

        private IoCContainer()
        {
            _unityContainer = new UnityContainer();
            // Must run before the instance is published through lazy.Value. Resolving an interface
            // that has no mapping makes Unity fail, because it cannot construct an interface.
            RegisterTypes();
        }

        /// <summary>
        /// With Lazy&lt;T&gt;'s default thread-safety mode, the container is built once even if
        /// several threads call ResolveMain together. If the constructor throws, later accesses
        /// rethrow that same exception rather than retrying.
        /// </summary>
        private static readonly Lazy<IoCContainer> lazy = new Lazy<IoCContainer>(() => new IoCContainer());

        /// <summary>
        /// Разрешает экземпляр из контейнера резолва IoC
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private T Resolve<T>()
        {
            // Unity builds the mapped class and fills its constructor parameters by resolving them
            // from this same container, so dependencies between registered types are wired here.
            return _unityContainer.Resolve<T>();
        }

        /// <summary>
        /// Resolves from the single container.
        /// </summary>
        public static T ResolveMain<T>() => lazy.Value.Resolve<T>();
        
        /// <summary>
        /// Регистрация в контейнере типов пользовательской оболочки
        /// </summary>
        private void RegisterTypes()
        {
            // Each RegisterType<TFrom, TTo> maps the first type to the second, and a later
            // registration of the same TFrom would replace an earlier one. A transient dependency
            // injected into a singleton lives as long as that singleton. Changing a lifetime
            // manager therefore changes whether callers share state. IMultilangProvider must keep
            // resolving to Translator, because MultilangExportTestExternalCommand casts the result
            // to that class.
            _unityContainer
                .RegisterType<ISettingsWriter, AnalysisWindowController>(new ContainerControlledLifetimeManager())
                .RegisterType<AnalysisNavigator, AnalysisWorkflow>()
                .RegisterType<IItemProvider, TopographySurfacePicker>()
                .RegisterType<IAccessChecker, UnitsCommandGate>()
                .RegisterType<IWindowFactory, DialogCommandHandler>()
                .RegisterType<IMultilangProvider, Translator>(new ContainerControlledLifetimeManager())
                .RegisterType<IItemResolver, TopographyEntryProvider>()
                .RegisterType<ITopoExporter, LevelCatalog>(new ContainerControlledLifetimeManager())
                .RegisterType<IRangeStore, RangeSchemaStore>()
                .RegisterType<IRangeService, EnvRangeSchemaManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IAnalysisLauncher, AnalysisSchemeEditor>(new ContainerControlledLifetimeManager())
                .RegisterType<IColorPalette, ColorSchemeProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<IStringLocalizer, RenameDialogService>()
                .RegisterType<ISettingsNameSetter, TaskDialogNotifier>()
                .RegisterType<IFilterRegistry, SchemeBindingHolder>(new ContainerControlledLifetimeManager())
                .RegisterType<ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS.ISelectionFilterProvider, ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS.TopographySelectionFactory>()
                .RegisterType<IResourceReleaser, InfoDialog>()
                .RegisterType<IPressKey, KeyboardSimulator>()
                .RegisterType<GroupingBase, FaceGrouper>()
                .RegisterType<LegendManager, ElevationShapeBuilder>(new ContainerControlledLifetimeManager())
                .RegisterType<ITemplateLifecycle, SlopeRangeCache>(new ContainerControlledLifetimeManager())
                .RegisterType<IMaterialsManager, MaterialsManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IDefaultMaterialManager, DefaultMaterialManager>()
                .RegisterType<IAnalysisRecordsJournal, AnalysisRecordsJournal>(new ContainerControlledLifetimeManager())
                .RegisterType<IGeometryBuilder, LineStyleManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IElementColorizer, RangeLegendWriter>(new ContainerControlledLifetimeManager())
                .RegisterType<IGeometryProvider, FaceGenerator>()
                .RegisterType<IAnalysisColorizer, AnalysisColorizer>()
                .RegisterType<IElementFilterProvider, ElementTextStorage>()
                .RegisterType<IParametersManager, MaterialParameterManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IRecordProvider, SchemeChooser>()
                .RegisterType<ICalculationService, AnalysisValueCalculator>(new ContainerControlledLifetimeManager())
                .RegisterType<IAnalysisRecordsStore, SchemaRecordStorage>(new ContainerControlledLifetimeManager())
                .RegisterType<IRecordLoader, AnalysisRecordPrompt>()
                .RegisterType<ViewConfigurator, ViewResetter>()
                .RegisterType<IViewController, ElementIsolationPreview>()
                .RegisterType<IExporterResolver, DialogService>()
                .RegisterType<IAnalysisRunner, SurfaceAnalysisCalculator>(new ContainerControlledLifetimeManager())
                .RegisterType<IElementParameterWriter, SharedParameterManager>()
                .RegisterType<IInitialSchemaStorage, RangeStorage>()
                .RegisterType<IDocumentCleaner, ColorAnalysisGenerator>()
                .RegisterType<IRangeMerger, RangeSchemaDiffer>()
                .RegisterType<ILanguageLoader, SchemaRecordCleaner>()
                .RegisterType<IElementFilterFactory, SchemaRecordFilter>()
                .RegisterType<IFlagProvider, DeleteSchemeDialog>()
                .RegisterType<IDocumentChangeUpdater, DeletedElementUpdater>()
                .RegisterType<IDocumentUpdater, DeleteWarningReporter>()
                .RegisterType<IViewUpdater, ViewTemplateCreator>()
                .RegisterType<IEnvironmentHolder, RegistryModeStore>()
                .RegisterType<IFeatureToggle, DisplayStyleCommand>()
                .RegisterType<IDefaultTemplateResolver, TemplateViewImporter>()
                .RegisterType<IStringTransformer, EmbeddedResourceExtractor>()
                .RegisterType<IExporterFactory, ExporterFactory>()
                .RegisterType<IVisibleElementsCollector, VisibleElementCollector>()
                .RegisterType<IDocumentInitializer, FailureService>()
                .RegisterType<ISelectionHandler, ViewIsolationChecker>()
                .RegisterType<EditPermissionChecker, FloorPlanDialogRunner>()
                .RegisterType<IRevitFacade, RevitFacade>(new ContainerControlledLifetimeManager())
                ;
        }
    }
}

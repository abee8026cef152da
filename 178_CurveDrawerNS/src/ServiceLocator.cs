using System;
using Microsoft.Practices.Unity;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ServiceLocator {
    private readonly IUnityContainer container;
    private ServiceLocator()
    {
        container = new UnityContainer();
        RegisterTypes();
    }
    private static readonly Lazy<ServiceLocator> instance = new Lazy<ServiceLocator>(() => new ServiceLocator());
    private T Resolve<T>()
    {
        return container.Resolve<T>();
    }
    /// <summary>
    /// The registered implementation of T: what the drawer's tools, shapes and public manager take
    /// from the container.
    /// </summary>
    internal static T Get<T>()
    {
        return instance.Value.Resolve<T>();
    }
    /// <summary>
    /// Диспозит UnityContainer
    /// </summary>
    public static void DisposeContainer()
    {
        instance.Value.container.Dispose();
    }
    private void RegisterTypes()
    {
        container
    .RegisterType<CurveDrawerNS.Entities.SelectionProviderNS.ICurveDrawerSelectionProvider, CurveDrawerSelectionProvider>()
    .RegisterType<ICurveTypeSelector, CurveEditState>(new ContainerControlledLifetimeManager())
    .RegisterType<IGeometryAssigner, DirectShapeBuilder>(new ContainerControlledLifetimeManager())
    .RegisterType<ILineDrawer, LineDrawer>(new ContainerControlledLifetimeManager())
    .RegisterType<IViewPlaneAligner, SketchPlaneResetter>()
    .RegisterType<SelectionFilterFactory, SelectionFilterFactory2>()
    .RegisterType<ElementFilterFactory, SchemaEntityFilter>()
    .RegisterType<IWorkflow, KeyboardInputSender>()
    .RegisterType<CurveDrawerNS.Entities.Common.ViewNavigatorNS.IViewNavigator, ViewStateNavigator>()
    .RegisterType<ICurveTypeSetter, CurveDrawingController>()
    .RegisterType<IFilterFactory, FilterFactory>(new ContainerControlledLifetimeManager())
    .RegisterType<IPluginHost, OptionBarAdapter>(new ContainerControlledLifetimeManager())
    .RegisterType<IViewProjector, SketchPlaneProjector>(new ContainerControlledLifetimeManager())
    .RegisterType<ICurveProjector, CurvePlanarizer>()
    .RegisterType<IRTreeBuilder, RTreeBoundsBuilder>()
    .RegisterType<ICurveResolver, CurveResolver>(new ContainerControlledLifetimeManager())
    .RegisterType<ICurveTransformer, CurveSimplifier>()
    .RegisterType<IReferenceValidator, ReferenceValidator>(new ContainerControlledLifetimeManager())
    .RegisterType<IUnitFormatter, UnitFormatterService>(new ContainerControlledLifetimeManager())
    .RegisterType<IElementReferenceManager, CurvePickHandler>(new ContainerControlledLifetimeManager())
    .RegisterType<IReferenceModifier, CurveModifyController>()
    .RegisterType<IPointConverter, ViewPointMapper>(new ContainerControlledLifetimeManager())
    .RegisterType<OffsetCalculator, OffsetCurveFinder>()
    .RegisterType<IGeometryBuilder, CurveGeometryBuilder>()
    .RegisterType<IConnectorHost, ShapeModelPresenter>(new ContainerControlledLifetimeManager())
    .RegisterType<IPointMapper, ActiveViewTracker>(new ContainerControlledLifetimeManager())
    .RegisterType<IReferenceExecutor, CurveDrawingController2>(new ContainerControlledLifetimeManager())
    .RegisterType<SessionManager2, SessionManagerService>(new ContainerControlledLifetimeManager())
    .RegisterType<CurveDrawerFactory, CurveCommandFactory>()
    .RegisterType<ICurveFactory, CurveStrategyFactory>()
    .RegisterType<IGeometryShapeBuilder, CurveDirectShapeBuilder>()
    .RegisterType<IEnableState, LegacyCurveDrawTool>()
    .RegisterType<IElementAnalyzer, RegionBuilder>()
    .RegisterType<IElementEvaluator, ElementSelectionResolver>()
    .RegisterType<IElementValidator, ActionRunner>()
    .RegisterType<CurveDrawerNS.Entities.Storages.InSketchModeMarkStorageNS.IInSketchModeMarkStorage, SketchModeMarkStorage>()
    .RegisterType<MarkCleanup, MarkStorageCleaner>()
    .RegisterType<IToolConfigurator, DocumentEventRelay>(new ContainerControlledLifetimeManager())
    .RegisterType<CurveModifierType, DirectShapeUpdater>()
    .RegisterType<IElementSplitter, CurveElementLocator>()
    .RegisterType<IDirectShapeManager, CurveElementRegistry>(new ContainerControlledLifetimeManager())
    .RegisterType<IToolController, KeyInterceptionController>(new ContainerControlledLifetimeManager())
    .RegisterType<ILocalizedStrings, ShortcutBinder>(new ContainerControlledLifetimeManager())
    .RegisterType<MouseHookService, SketchSessionController>(new ContainerControlledLifetimeManager())
    .RegisterType<IReferenceAligner, CurveReferenceResolver>()
    .RegisterType<IBitmapExporter, CircleBitmapCache>(new ContainerControlledLifetimeManager())
    .RegisterType<CurveDrawerNS.Entities.Common.XYZComparerNS.IRTreeXYZComparer, CurveDrawerNS.Entities.Common.XYZComparerNS.RTreeXYZComparer>()
    .RegisterType<DialogHostType, DialogHost>(new ContainerControlledLifetimeManager())
    .RegisterType<IReferenceHandler, ElementNudger>()
    .RegisterType<ICurvePairTrimmer, CurveTrimmer2>()
    .RegisterType<IElementRemover, WallTypeDuplicator>()
    .RegisterType<IReferenceSelector, CurveTranslateCommand>()
    .RegisterType<ICurveSampler, CurveSplitter>()
    .RegisterType<ICursorProvider, CursorCache>(new ContainerControlledLifetimeManager())
    .RegisterType<IDocumentSetup, AppGuidProvider>()
    .RegisterType<IViewIterator, ActiveViewTracker2>()
    .RegisterType<IActionQueue, CompletionNotifier>(new ContainerControlledLifetimeManager())
    .RegisterType<ChangeNotifier, CurveEventSource>(new ContainerControlledLifetimeManager())
    .RegisterType<IDrawingContextServer, DirectContext3DRenderer>(new ContainerControlledLifetimeManager())
    .RegisterType<ICurveEventRegistry, CurveOffsetTool>(new ContainerControlledLifetimeManager())
    .RegisterType<IInputHandler, CursorIdleDebouncer>()
    .RegisterType<ICurveChainResolver, CurveChainResolver>()
    .RegisterType<CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS.IReferenceComparer, CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS.ReferenceComparer>()
    .RegisterType<ICurveChainBuilder, CurveSetExtractor>()
    .RegisterType<IGeometryCurveExtractor, CurveExtractor>()
    .RegisterType<ISolidGenerator, RingSolidBuilder>()
    .RegisterType<OverlayController, SavedPathRegistry>()
    .RegisterType<CurveDrawerNS.Entities.RegistryManagerNS.IRegistryManager, RegistryPathStore>()
    .RegisterType<ICurveSource, CurveProvider>(new ContainerControlledLifetimeManager())
    .RegisterType<AlignTransformCalculator, CurveAlignmentCalculator>()
    .RegisterType<IElementProcessor, LinePatternManager>(new ContainerControlledLifetimeManager())
    .RegisterType<DocumentPointWriter, SketchCurveCreator>()
    .RegisterType<ActionDispatcher, ActionDispatcherService>()
    .RegisterType<SessionManager, JournalWatcher>()
    .RegisterType<IToggleState, DragDetector>()
    .RegisterType<IAsyncRunner, CursorStillDetector>()
    .RegisterType<IGeometryFinder, GeometryCache>(new ContainerControlledLifetimeManager())
    .RegisterType<IViewActivator, ViewCropBuilder>(new ContainerControlledLifetimeManager())
    .RegisterType<IMultiLangTranslator, LocalizationManager>(new ContainerControlledLifetimeManager())
    .RegisterType<IDirectContextVisualiser, ViewCurveMeshCache>(new ContainerControlledLifetimeManager())
    .RegisterType<IVersionChecker, CurveDrawerNS.Entities.VersionCheckerNS.VersionChecker>(new ContainerControlledLifetimeManager())
    .RegisterType<IPanelSwitcher, MainWindowLauncher>()
            ;
    }
}

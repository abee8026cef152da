/*
 * Owns one Unity container that maps the command's abstractions to their concrete classes. The
 * container is built once, lazily, and all registrations are made in the constructor. Types
 * registered with ContainerControlledLifetimeManager return one shared instance per container,
 * while the others are built fresh on each resolve. RevitCommandRunner is itself shared, as are
 * the curve index, the reference setup, the contour registry, the localizer and the version
 * detector. Those services therefore keep state between runs, which is why the runner resets them.
 */
using System;
using EnvExtractSurfaceContours.Entities.MarkStorageNS;
using EnvExtractSurfaceContours.Entities.MeshToSolidCreatorNS;
using EnvExtractSurfaceContours.Entities.ViewNavigatorNS;
using Microsoft.Practices.Unity;

class ServiceContainer
{
    private readonly IUnityContainer _container;

    private ServiceContainer()
    {
        _container = new UnityContainer();
        SetTypes();
    }
    /// <summary>
    /// Lazy&lt;T&gt; with the default mode builds the instance once even when several threads first
    /// touch it together.
    /// </summary>
    private static readonly Lazy<ServiceContainer> Lazy = new Lazy<ServiceContainer>(() => new ServiceContainer());

    /// <summary>
    /// Unity builds T and its constructor dependencies according to the registrations in SetTypes.
    /// </summary>
    private T GeneratorInitializer<T>()
    {
        return _container.Resolve<T>();
    }

    private void SetTypes()
    {
        // Transient types taken by the shared runner are resolved only once, when the runner is
        // built.
        _container.RegisterType<CommandBase2, ContourExtractionWorkflow>().RegisterType<IContourCommand, ContourWindowCommand>().RegisterType<IContourWriter, SelectionStorage>().RegisterType<IContourWindowHost, SettingsAdapter>(new ContainerControlledLifetimeManager()).RegisterType<IContourRegistry, ContourShapeRegistry>(new ContainerControlledLifetimeManager()).RegisterType<IDocumentSetup, ReferenceResolver>(new ContainerControlledLifetimeManager()).RegisterType<SelectionFilterSource, SelectionFilterFactory>().RegisterType<CurveResolver, LinkedCurveIndex>(new ContainerControlledLifetimeManager()).RegisterType<CurveChainGrouper, CurveChainCollector>().RegisterType<ElementHighlighter, ViewColorOverride>(new ContainerControlledLifetimeManager()).RegisterType<IZoomScaleCalculator, ZoomScaleCalculator>().RegisterType<SchemaRegistry, MarkStorage>().RegisterType<IPointTolerance, CurveIndexBuilder>().RegisterType<ActiveViewProvider, IsometricViewProvider>(new ContainerControlledLifetimeManager()).RegisterType<ContourBuilder, SurfaceContourExtractor>().RegisterType<IViewNavigator, ViewStateNavigator>().RegisterType<ILocalizer, TranslationProvider>(new ContainerControlledLifetimeManager()).RegisterType<ToposolidSettings, RevitVersionDetector>(new ContainerControlledLifetimeManager()).RegisterType<IMeshToSolidCreator, MeshToSolidConverter>().RegisterType<ICurveOrderer, CurveOrderer>().RegisterType<ICurveCollector, DocumentFailureCurveCollector>().RegisterType<CurveAlignerBase, CurveElevationAligner>().RegisterType<CommandBase, RevitCommandRunner>(new ContainerControlledLifetimeManager());
    }
}

using System;
using Microsoft.Practices.Unity;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// class providing facilities for registering and resolving the services of the add-in
/// </summary>
internal sealed class ServiceLocator
{
    #region attributes

    private readonly IUnityContainer _unityContainer;

    #endregion

    #region constructor

    /// <summary>
    /// The constructor is private, so the only instance is the lazy singleton below.
    /// </summary>
    private ServiceLocator()
    {
        _unityContainer = new UnityContainer();
        RegisterServices();
    }

    #endregion

    #region singleton

    /// <summary>
    /// Lazy&lt;T&gt; creates the instance on first access and does so once, even across threads.
    /// </summary>
    private static readonly Lazy<ServiceLocator> Instance = new Lazy<ServiceLocator>(()=> new ServiceLocator());

    #endregion

    /// <summary>
    /// The selection runner of the four-point mode, one per container.
    /// </summary>
    public static IDocumentService GetSelectionService()
    {
        return Instance.Value.Resolve<IDocumentService>();
    }

    /// <summary>
    /// The curve styler of the pick, one per container.
    /// </summary>
    public static IFilterService GetFilterService()
    {
        return Instance.Value.Resolve<IFilterService>();
    }

    /// <summary>
    /// The direct shape builder of the pick, one per container.
    /// </summary>
    public static IRegenerationService GetRegenerationService()
    {
        return Instance.Value.Resolve<IRegenerationService>();
    }

    /// <summary>
    /// The pick filter of the four-point mode, a new one on each call.
    /// </summary>
    public static SelectionFilterBase GetSelectionFilter()
    {
        return Instance.Value.Resolve<SelectionFilterBase>();
    }

    private T Resolve<T>()
    {
        var returnValue = _unityContainer.Resolve<T>();

        return returnValue;
    }

    private void RegisterServices()
    {
        // The types registered with ContainerControlledLifetimeManager are shared, one per
        // container. The rest give a new instance on each resolve.
        _unityContainer
            .RegisterType<IHostService, SelectionContext>(new ContainerControlledLifetimeManager())
            .RegisterType<IRegenerationService, DirectShapeBuilder>(new ContainerControlledLifetimeManager())
            .RegisterType<SelectionFilterBase, MulticategorySelectionFilter>()
            .RegisterType<IFilterService, CurveStyleApplier>(new ContainerControlledLifetimeManager())
            .RegisterType<IRefresher, WindowKeySender>(new ContainerControlledLifetimeManager())
            .RegisterType<IGraphicsService, SketchPlaneViewHandler>(new ContainerControlledLifetimeManager())
            .RegisterType<ISelectionStore, RampPickCommand>()
            .RegisterType<RampDataProvider, RampSelectionHandler>(new ContainerControlledLifetimeManager())
            .RegisterType<IOverrideApplier, ViewCategoryCleaner>()
            .RegisterType<IDocumentService, SelectionRunner>(new ContainerControlledLifetimeManager());
    }
}

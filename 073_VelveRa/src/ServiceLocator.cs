/*
 * Holds one lazily created Unity container, filled once in the private constructor and read only
 * through Core<T>, which resolves a type by its registered mapping.
 */
using Autodesk.Revit.DB;
using Microsoft.Practices.Unity;
using System;

sealed class ServiceLocator
{
    private ServiceLocator()
    {
        _unityContainer = new UnityContainer();
        Initial();
    }

    /// <summary>
    /// Lazy&lt;T&gt; defaults to thread-safe creation, so the container is built and registered
    /// once, on first access.
    /// </summary>
    private static readonly Lazy<ServiceLocator> Instant = new Lazy<ServiceLocator>(() => new ServiceLocator());

    private readonly IUnityContainer _unityContainer;

    private T Core<T>()
    {
        T result = _unityContainer.Resolve<T>();
        return result;
    }

    #region Initial

    private void Initial()
    {
        // Types registered with ContainerControlledLifetimeManager resolve to one shared instance
        // per container, while the three without it get a new object on each resolve. Unity fills
        // SketchPlaneViewHandler's constructor from the ISketchPlaneModel and
        // IViewActivationWatcher registrations, so it receives their shared instances.
        _unityContainer.RegisterType<ISketchPlaneModel, SessionBinding>(new ContainerControlledLifetimeManager())
            .RegisterType<DirectShapeBuilderBase, DirectShapeBuilder>(new ContainerControlledLifetimeManager())
            .RegisterType<SelectionFilterBase, CategorySelectionFilter>()
            .RegisterType<GraphicsOverrideBase, GraphicsStyleOverrider>(new ContainerControlledLifetimeManager())
            .RegisterType<IViewActivationWatcher, EscapeKeySender>(new ContainerControlledLifetimeManager())
            .RegisterType<ViewConfigurator, SketchPlaneViewHandler>(new ContainerControlledLifetimeManager())
            .RegisterType<RegionPointPicker, SelectionRegionTool>()
            .RegisterType<DrawerOptionsStore, SketchPathDrawer>(new ContainerControlledLifetimeManager())
            .RegisterType<ViewOverrideApplier, ViewOverrideHandler>()
            .RegisterType<CommandBase, RegionSelector>(new ContainerControlledLifetimeManager());
    }

    #endregion Initial
}

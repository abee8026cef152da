/*
 * Lazily created singleton that wraps a Unity container mapping service types to their
 * implementations. The private constructor registers every mapping before any resolve, and
 * MagicProvider resolves through that single container.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Microsoft.Practices.Unity;
using System;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed partial class DependencyContainer
{
    #region IOC
    private readonly IUnityContainer _container;
    private DependencyContainer()
    {
        _container = new UnityContainer();
        RegisterTypes();
    }
    /// <summary>
    /// Lazy builds the one instance on first access; its default mode is thread-safe.
    /// </summary>
    private static readonly Lazy<DependencyContainer> FindMyHostSingletonProvider = new Lazy<DependencyContainer>(() => new DependencyContainer());

    private T MagicProvider<T>()
    {
        return _container.Resolve<T>();
    }
    private void RegisterTypes()
    {
        _container.RegisterType<ExportFilterSource, ElementSelectionFilter>();
        // ContainerControlledLifetimeManager makes each resolve return the same instance; mappings
        // without it give a new instance per resolve.
        _container.RegisterType<IElementVisitor, LineStyleSetup>(new ContainerControlledLifetimeManager());
        _container.RegisterType<IElementBuilder, DirectShapeManager>(new ContainerControlledLifetimeManager());
        _container.RegisterType<FailureReporterBase, FailureReporter2>(new ContainerControlledLifetimeManager());
        _container.RegisterType<IElementOffsetter, SurfaceAlignHandler>();
        // Unity keeps one unnamed mapping per type, so the next line replaces this one and
        // resolving IViewReferenceSource yields ViewReferenceCollector.
        _container.RegisterType<IViewReferenceSource, HostElementExporter>();
        _container.RegisterType<IViewReferenceSource, ViewReferenceCollector>();
        _container.RegisterType<LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS.ISurfaceAligner, ElementSurfaceAligner>(new ContainerControlledLifetimeManager());
    }
    #endregion
}

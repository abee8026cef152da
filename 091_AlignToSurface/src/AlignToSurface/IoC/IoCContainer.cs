/*
 * Single, lazily created Unity container that maps the add-in's interfaces to implementations. The
 * private constructor registers every mapping once, and Resolve forwards to Unity, so all lookups
 * share the same registrations and singleton instances.
 */
namespace AlignToSurface.IoC
{
    using System;
    using Entities.Common;
    using Entities.Converter;
    using Entities.ExtensibleStorage;
    using Entities.Filters;
    using Entities.HostElementsCollectorNS;
    using Entities.InterfacemanagerNS;
    using Entities.Messages.NotAllElementsFoundHostMessageNS;
    using Microsoft.Practices.Unity;
    using Entities.RevitExporterNS;
    using Entities.RevitExporterNS.ExporterFactoryNS;
    using Entities.SelectedElement;
    using Entities.SelectionProvider;
    using Services;
    using Entities.SurfaceAligner;
    using Entities.View;

    public partial class IoCContainer
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds the container at most once, on
        /// first access.
        /// </summary>
        private static readonly Lazy<IoCContainer> _ioCContainer =
            new Lazy<IoCContainer>(() => new IoCContainer());

        private readonly IUnityContainer _container;
        private IoCContainer()
        {
            this._container = new UnityContainer();
            this.RegisterDependencies();
        }

        /// <summary>
        /// Unity throws ResolutionFailedException when T cannot be built, for example an interface
        /// with no registration.
        /// </summary>
        private T Resolve<T>()
        {
            return this._container.Resolve<T>();
        }

        /// <summary>
        /// The eight registrations with ContainerControlledLifetimeManager, such as the facade,
        /// current state and units converter, hand out one shared instance per container. The other
        /// eight use Unity's default transient lifetime and create a new object on every resolve.
        /// </summary>
        private void RegisterDependencies()
        {
            this._container
                .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager())
                .RegisterType<IMultiLangManager, MultiLangResources>(new ContainerControlledLifetimeManager())
                .RegisterType<IElementCountAccessor, ElementCountAccessor>(new ContainerControlledLifetimeManager())
                .RegisterType<IRevitVersionInfo, RevitVersionReader>(new ContainerControlledLifetimeManager())
                .RegisterType<INotAllElementsFoundHostMessage, NotAllElementsFoundHostMessage>(new ContainerControlledLifetimeManager())
                .RegisterType<IInterfaceManager, InterfaceManager>()
                .RegisterType<IExporterFactory, ExporterFactory>()
                .RegisterType<IHostElementsCollector, RevitExporterHostElementCollector>()
                .RegisterType<IUnitsConverter, UnitsConverter>(new ContainerControlledLifetimeManager())
                .RegisterType<ICurrentState,CurrentState>(new ContainerControlledLifetimeManager())
                .RegisterType<ISurfaceAligner,SurfaceAligner2>()
                .RegisterType<IOffetStorage,OffsetStorage>()
                .RegisterType<ISelectedElemFactory, SelectedElemFactory>()
                .RegisterType<ISelectionProvider, HostSelectionProvider>()
                .RegisterType<ISelectionView, SelectionViewPresenter>()
                .RegisterType<IFilterFactory,ElementFilterFactory>(new ContainerControlledLifetimeManager());
        }
    }
}

/*
 * Builds one Unity container for the add-in on first use and maps each interface the add-in
 * resolves to its concrete class. The private constructor creates the container and runs Configure
 * before anything can be resolved. The Lazy cache makes sure only one IoCContainer, and so one set
 * of registrations, exists. Registrations with ContainerControlledLifetimeManager share one
 * instance for the life of the container. The others get a new instance on every resolve.
 */
using Unity;
using Unity.Lifetime;
using System;
using AlignToSurface.Tools;
using System.Runtime;
using AlignToSurface.Entities.View;
using AlignToSurface.Entities.Converter;
using AlignToSurface.Entities.SelectedElement;
using AlignToSurface.Entities.Filters;
using AlignToSurface.Entities.ExtensibleStorage;
using AlignToSurface.Services;
using AlignToSurface.Entities.SelectionProvider;
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities;
using AlignToSurface.Entities.InterfacemanagerNS;
using AlignToSurface.Entities.RevitExporterNS.ExporterFactoryNS;
using AlignToSurface.Entities.RevitExporterNS;
using AlignToSurface.Entities.HostElementsCollectorNS;
using AlignToSurface.Entities.SurfaceAligner;
using MultiLan;

namespace AlignToSurface.IoC
{
    public class IoCContainer
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// Lazy with the default thread-safety mode runs the factory at most once, even when
        /// several threads touch it at the same moment.
        /// </summary>
        private static readonly Lazy<IoCContainer> _containerCache = new Lazy<IoCContainer>(() => new IoCContainer());

        private IoCContainer()
        {
            _container = new UnityContainer();
            // The registrations must be in place before any Resolve call, so Configure runs inside
            // the constructor.
            Configure();
        }

        /// <summary>
        /// Delegates to Unity, which builds the registered concrete type and injects its
        /// constructor dependencies from the same registrations.
        /// </summary>
        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        private void Configure()
        {
            // ContainerControlledLifetimeManager keeps one instance per container. Since only one
            // container exists, every caller gets the same translator.
            _container.RegisterType<IMultiLangTranslator, MultilangManager>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IApplicationFacade, ApplicationFacade2>(new ContainerControlledLifetimeManager());
            // No lifetime manager is given, so each resolve of ISelectionView builds a new
            // SelectionView.
            _container.RegisterType<ISelectionView, SelectionView>();

            _container.RegisterType<IFilterFactory, FilterFactory>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ISelectedElemFactory, SelectedElemFactory>();
            _container.RegisterType<ISelectionProvider, ElementSelectionProvider>();

            _container.RegisterType<IOffetStorage, OffsetStorage>();
            _container.RegisterType<ISurfaceAligner, SurfaceAligner2>();
            _container.RegisterType<ICurrentState, CurrentState>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IUnitsConverter, UnitsConverter>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IHostElementsCollector, RevitExporterHostElementCollector>();
            _container.RegisterType<IExporterFactory, ExporterFactory>();
            _container.RegisterType<IInterfaceManager, InterfaceManager>();
            _container.RegisterType<Entities.Messages.NotAllElementsFoundHostMessageNS.INotAllElementsFoundHostMessage, Entities.Messages.NotAllElementsFoundHostMessageNS.NotAllElementsFoundHostMessage>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IAppStartup, DefaultSettings>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IElementSettings, SelectionViewModelFactory>(new ContainerControlledLifetimeManager());
        }
    }
}

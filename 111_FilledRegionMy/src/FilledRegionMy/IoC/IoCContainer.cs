/*
 * Builds one Unity container on first use and resolves the plugin's services from it. The private
 * constructor registers every interface-to-implementation mapping before any resolve, and the Lazy
 * wrapper makes this happen once. Callers reach the container only through the static
 * ApplicationFacade property or MainResolve.
 */
using FilledRegionMy.Entities;
using FilledRegionMy.Entities.Geometry;
using FilledRegionMy.Entities.Selection;
using FilledRegionMy.Entities.Transactions;
using FilledRegionMy.Services;
using FilledRegionMy.Services.Implementation;
using Microsoft.Practices.Unity;
using System;

namespace FilledRegionMy.IoC
{
    public class IoCContainer
    {
        private readonly IUnityContainer _container;
        private IoCContainer()
        {
            _container = new UnityContainer();
            RegisterAll();
        }

        /// <summary>
        /// Lazy defers building the container until the first static access, and its default
        /// thread-safe mode builds a single instance even when first calls run concurrently.
        /// </summary>
        private static readonly Lazy<IoCContainer> _instance = new Lazy<IoCContainer>(() => new IoCContainer());

        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// The facade is registered with a container-controlled lifetime, so every call returns the
        /// same instance.
        /// </summary>
        public static IApplicationFacade ApplicationFacade
        {
            get { return _instance.Value.Resolve<IApplicationFacade>(); }
        }

        public static T MainResolve<T>()
        {
            return _instance.Value.Resolve<T>();
        }

        /// <summary>
        /// Mappings without a lifetime manager produce a new object on each resolve; only the
        /// startup handler and the facade are kept as single instances.
        /// </summary>
        private void RegisterAll()
        {
            _container.RegisterType<IDocumentSelectorPrototype, RevitDocumentSelector>();
            _container.RegisterType<ISelectionFiltersFactory, RevitSelectionFiltersFactory>();
            _container.RegisterType<IFloorsFactory, FloorsFactory>();
            _container.RegisterType<IFilledRegionGenerator, RevitFilledRegionGenerator>();
            _container.RegisterType<IElementGeometryFactory, RevitElementGeometryFactory>();
            _container.RegisterType<ITransactionFactory, RevitTransactionFactory>();
            _container.RegisterType<IStartupHandler, SharedParametersHandler>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IApplicationFacade, Services.Implementation.RevitApplicationFacade>(new ContainerControlledLifetimeManager());
        }
    }
}

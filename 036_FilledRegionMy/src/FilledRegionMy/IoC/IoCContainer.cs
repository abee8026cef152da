/*
 * Holds one lazily created Unity container that maps the plugin's interfaces to their Revit
 * implementations. The private constructor creates the container and registers every mapping
 * before any resolve can happen, so each resolve sees the full set of registrations.
 */
using System;
using FilledRegionMy.Services;
using FilledRegionMy.Services.Implementation;
using Unity;
using Unity.Lifetime;

namespace FilledRegionMy.IoC
{
    public class IoCContainer
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance on first access and lets
        /// only one thread run the factory.
        /// </summary>
        private static readonly Lazy<IoCContainer> ourInit = new Lazy<IoCContainer>(() => new IoCContainer());

        private readonly IUnityContainer myUnityContainer;

        private IoCContainer()
        {
            myUnityContainer = new UnityContainer();
            RegisterTypes();
        }

        private T Resolve<T>() => myUnityContainer.Resolve<T>();

        private void RegisterTypes()
        {
            // Registrations without a lifetime manager are transient, so each resolve gives a new
            // object; the last two use ContainerControlledLifetimeManager and share one instance
            // per container.
            myUnityContainer
                .RegisterType<Entities.Selection.ISelectionFiltersFactory, Entities.Selection.RevitSelectionFiltersFactory>()
                .RegisterType<Entities.Selection.IDocumentSelectorPrototype, Entities.Selection.RevitDocumentSelector>()
                .RegisterType<Entities.Geometry.IElementGeometryFactory, Entities.Geometry.RevitElementGeometryFactory>()
                .RegisterType<Entities.IFloorsFactory, Entities.FloorsFactory>()
                .RegisterType<Entities.Transactions.ITransactionFactory, Entities.Transactions.RevitTransactionFactory>()
                .RegisterType<Entities.IFilledRegionGenerator, Entities.RevitFilledRegionGenerator>()
                .RegisterType<IStartupHandler, ApplicationState>(new ContainerControlledLifetimeManager())
                .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
        }
    }
}

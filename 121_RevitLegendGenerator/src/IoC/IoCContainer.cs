/*
 * Builds a single lazily created Unity container that maps each interface of the legend generator
 * to its Revit implementation. The Lazy field creates the instance on first access, and the
 * private constructor registers every type at that point. Unity then supplies constructor
 * dependencies from these mappings. For example, the material tags factory receives the registered
 * tag-faces, position-calculator and transaction factories.
 */
using System;
using Microsoft.Practices.Unity;
using RevitLegendGenerator.Entities.ExtensibleStorage;
using RevitLegendGenerator.Entities.Geometry;
using RevitLegendGenerator.Entities.LegendComponents;
using RevitLegendGenerator.Entities.LegendFamily;
using RevitLegendGenerator.Entities.Embedded;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Tags.Positions;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Entities.UI;
using RevitLegendGenerator.Services;

namespace RevitLegendGenerator.IoC

{
    public class IoCContainer
    {
        /// <summary>
        /// By default, Lazy&lt;T&gt; builds the instance at most once, even when several threads
        /// read it at the same time.
        /// </summary>
        private static readonly Lazy<IoCContainer> Lazy =
            new Lazy<IoCContainer>(() => new IoCContainer());

        private readonly IUnityContainer container;

        private IoCContainer()
        {
            container = new UnityContainer();
            RegisterTypes();
        }

        private T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        private void RegisterTypes()
        {
            // Registrations without a lifetime manager produce a new instance on each resolve.
            // IApplicationFacade uses ContainerControlledLifetimeManager, so one instance is
            // shared for the container's lifetime.
            container
                .RegisterType<ITransactionFactory, RevitTransactionFactory>()
                .RegisterType<ILegendFamilyContent, RevitLegendFamilyContent>()
                .RegisterType<IModelQueryFactory, RevitModelQueryFactory>()
                .RegisterType<IRevitResourcesFactory, RevitResourcesFactory>()
                .RegisterType<ILegendFamilyFactory, RevitLegendFamilyFactory>()
                .RegisterType<ILegendFamilySymbolFactory, RevitLegendFamilySymbolFactory>()
                .RegisterType<ILegendComponentFactory, RevitLegendComponentFactory>()
                .RegisterType<ILegendComponentMaterialTagsFactory, RevitLegendComponentMaterialTagsFactory>()
                .RegisterType<IElementGeometryFactory, RevitElementGeometryFactory>()
                .RegisterType<ITagFacesFactory, RevitTagFacesFactory>()
                .RegisterType<ITagPositionCalculatorFactory, RevitTagPositionCalculatorFactory>()
                .RegisterType<ILegendView, RevitLegendView>()
                .RegisterType<ILegendComponentsUpdater, RevitLegendComponentsUpdater>()
                .RegisterType<IIdentityStorage, IdentityStorage>()
                .RegisterType<IApplicationFacade, RevitApplicationFacade>(new ContainerControlledLifetimeManager());
        }
    }
}

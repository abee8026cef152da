/*
 * Builds one process-wide Unity container on first use and exposes the application facade resolved
 * from it. Interfaces are mapped to their Revit implementations, so classes such as the tag
 * factories receive their collaborators through constructor injection rather than creating them.
 * Every mapping except the facade uses Unity's default transient lifetime, so each resolve builds
 * a fresh graph of those objects. The facade alone is held by the container, so every caller gets
 * the same instance.
 */
using System;
using RevitLegendGenerator.Entities.ExtensibleStorage;
using RevitLegendGenerator.Entities.Geometry;
using RevitLegendGenerator.Entities.LegendComponents;
using RevitLegendGenerator.Entities.LegendFamily;
using RevitLegendGenerator.Entities.Tags;
using RevitLegendGenerator.Entities.Tags.Positions;
using RevitLegendGenerator.Entities.UI;
using RevitLegendGenerator.Entities.Transactions;
using Unity;
using Unity.Lifetime;
using RevitLegendGenerator.Entities.Embedded;
using RevitLegendGenerator.Entities.Query;
using RevitLegendGenerator.Services;

namespace RevitLegendGenerator.IoC;

public class IoCContainer {
    /// <summary>
    /// Lazy's default thread-safe mode means only one container is built, even if the first
    /// accesses race, and it is built only when ApplicationFacade is first read.
    /// </summary>
    private static readonly Lazy<IoCContainer> LazyInstance = new Lazy<IoCContainer>(() => new IoCContainer());
    
    private readonly IUnityContainer _container;

    /// <summary>
    /// The constructor is private, so LazyInstance is the only way to obtain the container, and all
    /// registrations are complete before any resolve.
    /// </summary>
    private IoCContainer() {
        _container = new UnityContainer();
        RegisterTypes();
    }

    private T Resolve<T>() {
        return _container.Resolve<T>();
    }

    /// <summary>
    /// The legend generator's shared facade, resolved from the single container.
    /// </summary>
    public static IApplicationFacade ApplicationFacade => LazyInstance.Value.Resolve<IApplicationFacade>();
    
    /// <summary>
    /// Registration order does not matter, since Unity resolves constructor parameters when Resolve
    /// is called, not here. ContainerControlledLifetimeManager keeps the first facade instance for
    /// the container's lifetime, so each read of ApplicationFacade returns that same object.
    /// </summary>
    private void RegisterTypes() {
        _container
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
            .RegisterType<IApplicationFacade, RevitLegendGenerator.Services.RevitApplicationFacade>(
                new ContainerControlledLifetimeManager()
            );
    }
}

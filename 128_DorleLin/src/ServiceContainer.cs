/*
 * Holds one Unity container, built lazily on first access to instance, and registers
 * interface-to-class mappings in its constructor. Mappings with ContainerControlledLifetimeManager
 * give one shared object per container, so the registry, view overrider, color resolver and the
 * other such services are the same instance for every consumer. The remaining mappings create a
 * new object on each resolve.
 */
using System;
using DorleLin.Entities.CompoundStructureManagerNS;
using Microsoft.Practices.Unity;

internal sealed class ServiceContainer
{
	private static readonly Lazy<ServiceContainer> instance = new Lazy<ServiceContainer>(() => new ServiceContainer());

	private readonly IUnityContainer container;

	private ServiceContainer()
	{
		container = new UnityContainer();
		RegisterTypes();
	}

	private T Resolve<T>()
	{
		return container.Resolve<T>();
	}

	/// <summary>
	/// Reading instance.Value first builds the container if it does not exist yet, and then
	/// disposes it. The Lazy keeps returning that disposed container afterwards.
	/// </summary>
	public static void Dispose2()
	{
		instance.Value.container.Dispose();
	}

	private void RegisterTypes()
	{
		// Transient registration: each resolve builds a new TopoModeResolver and passes it a new
		// DefaultConfig as its IConfig.
		container.RegisterType<ITopoModeResolver, TopoModeResolver>(Array.Empty<InjectionMember>());
		container.RegisterType<IConfig, DefaultConfig>(Array.Empty<InjectionMember>());
		container.RegisterType<IElementClassifier, TopoSurfaceFilter>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		// One shared registry, so the items stored after Initialize are seen by everyone who
		// resolves IElementRegistry.
		container.RegisterType<IElementRegistry, ElementItemRegistry>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		container.RegisterType<IViewOverrider, ViewOverrideApplier>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		container.RegisterType<IOverrideRegistry, SurfaceTypeAssigner>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		container.RegisterType<IElementCollection, SurfaceMeshCollector>(Array.Empty<InjectionMember>());
		container.RegisterType<IColorResolver, ColorStore>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		container.RegisterType<ISettingsStore, RegistrySettingsStore>(Array.Empty<InjectionMember>());
		container.RegisterType<ICompoundStructureManager, StructuralLayerLiftChecker>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		container.RegisterType<ILocalizer, LocalizedTextProvider>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
		// A shared provider keeps the views cached by its setter overload available to later
		// resolves.
		container.RegisterType<IModeProvider, OpenViewsProvider>(new ContainerControlledLifetimeManager(), Array.Empty<InjectionMember>());
	}
}

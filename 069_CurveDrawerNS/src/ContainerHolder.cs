/*
 * Builds one Unity dependency-injection container lazily in a private singleton; Lazy's default
 * thread-safe mode means the constructor runs once, registering types before first use.
 */
using System;
using Unity;

internal sealed partial class ContainerHolder
{
	private readonly IUnityContainer container;

	private ContainerHolder()
	{
		container = new UnityContainer();
		RegisterTypes();
	}

	private static readonly Lazy<ContainerHolder> instance = new Lazy<ContainerHolder>(() => new ContainerHolder());
}

/*
 * Wraps a Unity container in one lazily created instance. The private constructor builds the
 * container and registers the types before the instance is first handed out.
 */
using System;
using Unity;

internal sealed partial class DependencyContainer
    {
        private readonly IUnityContainer _container;

        private DependencyContainer()
        {
            _container = new UnityContainer();
            RegisterTypes();
        }

        private static readonly Lazy<DependencyContainer> _instance = new Lazy<DependencyContainer>(() => new DependencyContainer());
    }

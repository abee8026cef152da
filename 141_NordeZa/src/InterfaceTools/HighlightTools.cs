/*
 * Exposes highlight settings through a lazily created, thread-safe singleton that holds its own
 * Unity container. The container is built and registered once, on first access. No lifetime
 * manager is given, so each property read resolves a new HighlightSettings instance.
 */
using System;
using NordeZa.InterfaceTools.HighlightSettingsNS;
using Microsoft.Practices.Unity;

namespace NordeZa.InterfaceTools;

public class HighlightTools
{
    private static readonly Lazy<HighlightTools> InstanceObj =
        new(() => new HighlightTools());

    private readonly IUnityContainer _container;

    private HighlightTools()
    {
        _container = new UnityContainer();

        SetupContainer();
    }

    public static IHighlightSettings HighlightSettings =>
        InstanceObj.Value.Resolve<IHighlightSettings>();

    private T Resolve<T>()
    {
        return _container.Resolve<T>();
    }

    private void SetupContainer()
    {
        _container.RegisterType<IHighlightSettings, HighlightSettings>();
    }
}

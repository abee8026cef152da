/*
 * Gives access to an IHighlightSettings service through one lazily built instance that owns a
 * Unity container. The first read of HighlightSettings creates the container and registers the
 * mapping. Each later read resolves from that container. The registration uses Unity's default
 * transient lifetime, so every read returns a new HighlightSettings.
 */
using System;
using NordeZa.InterfaceTools.HighlightSettingsNS;
using Autodesk.Revit.DB;
using Microsoft.Practices.Unity;

namespace NordeZa.InterfaceTools;

public class HighlightTools {
    private static readonly Lazy<HighlightTools> _hlUn = new(() => new HighlightTools());
    private readonly IUnityContainer _container;

    private HighlightTools() {
        _container = new UnityContainer();
        RegisterTypes();
    }

    public static IHighlightSettings HighlightSettings => _hlUn.Value.Resolve<IHighlightSettings>();

    private T Resolve<T>() {
        return _container.Resolve<T>();
    }

    private void RegisterTypes() {
        _container.RegisterType<IHighlightSettings, HighlightSettingsNS.HighlightSettings>();
    }
}

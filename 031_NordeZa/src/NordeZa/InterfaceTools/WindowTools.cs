/*
 * Gives access to a window location provider and a view navigator through one lazily created
 * instance holding a Unity container. The first read of either property builds the container and
 * registers both mappings. Each read then resolves a fresh transient object.
 */
using System;
using Autodesk.Revit.DB;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;
using Microsoft.Practices.Unity;

namespace NordeZa.InterfaceTools;

public class WindowTools {
    private static readonly Lazy<WindowTools> _vwUn = new(() => new WindowTools());
    private readonly IUnityContainer _container;

    private WindowTools() {
        _container = new UnityContainer();
        RegisterTypes();
    }

    public static IWindowLocationProvider WindowProvider => _vwUn.Value.Resolve<IWindowLocationProvider>();
    public static IViewNavigator ViewNavigator => _vwUn.Value.Resolve<IViewNavigator>();

    private T Resolve<T>() {
        return _container.Resolve<T>();
    }

    private void RegisterTypes() {
        // Inside this class the bare name ViewNavigator would bind to the static property, so
        // global:: is needed to reach the type in the global namespace.
        _container.RegisterType<IWindowLocationProvider, WindowLocator>()
            .RegisterType<IViewNavigator, global::ViewNavigator>();
    }
}

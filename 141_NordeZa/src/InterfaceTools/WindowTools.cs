/*
 * Gives static access to window-location and view-navigation services through a lazily created,
 * thread-safe singleton wrapping a Unity container. Registrations happen once in the constructor,
 * on first property access. No lifetime manager is given, so each property read returns a new
 * instance.
 */
using System;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;
using Microsoft.Practices.Unity;

namespace NordeZa.InterfaceTools;

public class WindowTools
{
    private static readonly Lazy<WindowTools> InstanceObj =
        new(() => new WindowTools());

    private readonly IUnityContainer _container;

    private WindowTools()
    {
        _container = new UnityContainer();

        SetupContainer();
    }

    public static IWindowLocationProvider WindowProvider =>
        InstanceObj.Value.Resolve<IWindowLocationProvider>();

    public static IViewNavigator ViewNavigator =>
        InstanceObj.Value.Resolve<IViewNavigator>();

    private T Resolve<T>()
    {
        return _container.Resolve<T>();
    }

    private void SetupContainer()
    {
        _container
            .RegisterType<IWindowLocationProvider, WindowLocationProvider>()
            .RegisterType<IViewNavigator, ViewNavigator>();
    }
}

/*
 * Serves as the entry point for the topography analysis services. It holds one lazily created
 * instance that owns a Unity container. The first read of any of the three properties registers
 * all three mappings. Each read resolves a new transient object: a faces converter, a borders
 * analyser or a simplifier.
 */
using System;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoBordersDefinerNS;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoSimplifierNS;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoToFacesConverterNS;
using Microsoft.Practices.Unity;

namespace NordeZa.TopographyTools;

public class TopoAnalyseTools {
    private static readonly Lazy<TopoAnalyseTools> _un = new(() => new TopoAnalyseTools());
    private readonly IUnityContainer _container;

    private TopoAnalyseTools() {
        _container = new UnityContainer();
        RegisterTypes();
    }

    public static ITopoToFacesConverter TopoToFacesConverter => _un.Value.Resolve<ITopoToFacesConverter>();
    public static ITopoBordersAnalyser TopoBordersAnalyser => _un.Value.Resolve<ITopoBordersAnalyser>();
    public static ITopoSimplifier TopoSimplifier => _un.Value.Resolve<ITopoSimplifier>();

    private T Resolve<T>() {
        return _container.Resolve<T>();
    }

    private void RegisterTypes() {
        // Inside this class the bare name TopoSimplifier would bind to the static property of that
        // name, so global:: points the registration at the type in the global namespace.
        _container.RegisterType<ITopoToFacesConverter, TopoFacesConverter>()
            .RegisterType<ITopoBordersAnalyser, TopographyBordersAnalyser>()
        .RegisterType<ITopoSimplifier, global::TopoSimplifier>();
    }
}

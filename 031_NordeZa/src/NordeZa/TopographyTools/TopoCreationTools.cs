/*
 * Gives access to the topography-from-faces builder through one lazily created instance owning a
 * Unity container. The first read of TopoFromFaces registers the mapping to TopographyBuilder, and
 * each read resolves a new transient builder.
 */
using System;
using NordeZa.TopographyTools.TopoCreationToolsNS.TopoFromFacesNS;
using Microsoft.Practices.Unity;

namespace NordeZa.TopographyTools;

public class TopoCreationTools {
    private static readonly Lazy<TopoCreationTools> _un = new(()=>new TopoCreationTools());
    private readonly IUnityContainer _container;

    private TopoCreationTools(){
        _container = new UnityContainer();
        RegisterTypes();
    }

    public static ITopoFromFaces TopoFromFaces => _un.Value.Resolve<ITopoFromFaces>();

    private T Resolve<T>(){
        return _container.Resolve<T>();
    }

    private void RegisterTypes(){
        _container.RegisterType<ITopoFromFaces,TopographyBuilder>();
    }
}

/*
 * Gives static access to the topography creation service. A single lazily created Unity container
 * maps ITopoFromFaces to TopoFromFaces, and each read of the property resolves a new transient
 * instance.
 */
using System;
using NordeZa.TopographyTools.TopoCreationToolsNS.TopoFromFacesNS;
using Microsoft.Practices.Unity;

namespace NordeZa.TopographyTools
{
    public class TopoCreationTools
    {
        private static readonly Lazy<TopoCreationTools> InstanceObj
            = new Lazy<TopoCreationTools>(() => new TopoCreationTools());

        private readonly IUnityContainer _container;

        private TopoCreationTools()
        {
            _container = new UnityContainer();
            SetupContainer();
        }

        public static ITopoFromFaces TopoFromFaces => InstanceObj.Value.Resolve<ITopoFromFaces>();

        private T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        private void SetupContainer()
        {
            _container.RegisterType<ITopoFromFaces, TopoFromFaces>();
        }
    }
}

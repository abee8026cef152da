/*
 * Exposes a single shared IMeshToSolidCreator source: a lazily created singleton owns a Unity
 * container whose constructor maps that interface to MeshSolidCreator. Each read of
 * MeshToSolidCreator resolves again, so with the default transient registration it returns a new
 * instance.
 */
using System;
using NordeZa.GeometryTools.MeshToSolidCreatorNS;
using Microsoft.Practices.Unity;
namespace NordeZa.GeometryTools
{
    public class MeshTools
    {
        private MeshTools()
        {
            _unityContainer = new UnityContainer();
            Resolve();
        }
        private readonly IUnityContainer _unityContainer;
        private static readonly Lazy<MeshTools> Lazy = new(() => new MeshTools());
        public static IMeshToSolidCreator MeshToSolidCreator => Lazy.Value.Resolve<IMeshToSolidCreator>();
        private T Resolve<T>()
        {
            return _unityContainer.Resolve<T>();
        }
        private void Resolve()
        {
            _unityContainer.RegisterType<IMeshToSolidCreator, MeshSolidCreator>();
        }
    }
}

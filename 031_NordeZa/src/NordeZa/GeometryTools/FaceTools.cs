/*
 * Exposes a single shared IFaceAnalyser source: a lazily created singleton owns a Unity container,
 * and its private constructor registers FaceAnalyser for that interface before anything is
 * resolved.
 */
using System;
using NordeZa.GeometryTools.FaceAnalyserNS;
using Microsoft.Practices.Unity;
namespace NordeZa.GeometryTools
{
    public class FaceTools
    {
        private FaceTools()
        {
            _unityContainer = new UnityContainer();
            Resolve();
        }
        private readonly IUnityContainer _unityContainer;
        private static readonly Lazy<FaceTools> Lazy = new(() => new FaceTools());
        /// <summary>
        /// Resolves on every read, and because RegisterType with no lifetime manager is transient,
        /// each access returns a new analyser.
        /// </summary>
        public static IFaceAnalyser FaceAnalyser => Lazy.Value.Resolve<IFaceAnalyser>();
        private T Resolve<T>()
        {
            return _unityContainer.Resolve<T>();
        }
        private void Resolve()
        {
            _unityContainer.RegisterType<IFaceAnalyser, FaceAnalyser>();
        }
    }
}

using System;
using EnvTopo.Entities.RectangleCreatorNS;
using EnvTopo.Entities.RTreeXYZComparerNS;
using EnvTopo.Entities.TrianglesVisualiserNS;
using EnvTopo.GeometryEntities;
using Unity;
using Unity.Lifetime;

namespace EnvTopo.IoC
{
    /// <summary>
    /// Process-wide holder of the mesh classes' Unity container; the registrations are made once, at the first resolve.
    /// </summary>
    public class IoCContainer
    {
        private readonly IUnityContainer _container;

        private IoCContainer()
        {
            _container = new UnityContainer();
            RegisterTypes();
        }

        private static readonly Lazy<IoCContainer> _instance = new Lazy<IoCContainer>(() => new IoCContainer());

        public static T MainResolve<T>() => _instance.Value._container.Resolve<T>();

        /// <summary>
        /// The settings are one per process; the rectangle creator, the point comparer (which keeps the tree of the
        /// points it was given) and the visualiser are new at each resolve.
        /// </summary>
        private void RegisterTypes()
        {
            _container.RegisterType<Settings>(new ContainerControlledLifetimeManager());
            _container.RegisterType<IRectangleCreator, RectangleCreator>();
            _container.RegisterType<IRTreeXYZComparer, RTreeXYZComparer>();
            _container.RegisterType<ITrianglesVisualiser, TrianglesVisualiser>();
        }
    }
}

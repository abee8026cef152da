using System;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using Unity;
using Unity.Lifetime;

namespace MeshProcessing.IoCContainerNS
{
    /// <summary>
    /// Process-wide holder of the Unity container of the mesh tools; the registrations are made once,
    /// at the first resolve.
    /// </summary>
    internal class IoCContainer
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
        /// The keyboard host and the view drawing are one per process; the session's mode is shared
        /// by its task and the key handler.
        /// </summary>
        private void RegisterTypes()
        {
            _container.RegisterType<PluginHost>(new ContainerControlledLifetimeManager());
            _container.RegisterFactory<IMapReference>(c => c.Resolve<PluginHost>());
            _container.RegisterType<IDirectContextVisualisator, DirectContextVisualisator>(new ContainerControlledLifetimeManager());
            _container.RegisterType<ContextBase, SessionBinding>(new ContainerControlledLifetimeManager());
            _container.RegisterType<HostContext, MeshProcessing.DirectShapeBuilder>();
            _container.RegisterType<EditToolBase, TriangulationEditor>();
            _container.RegisterType<BaseTask, GeometryToolCommand>();
            _container.RegisterType<SpatialBoundsFactory, SpatialIndexBuilder>(new ContainerControlledLifetimeManager());
            _container.RegisterType<GeometryStoreBase, PointFileStore>();
        }
    }
}

// Stand-in for Microsoft.Practices.Unity: the container, handing every call on to the served Unity 5 container.
namespace Microsoft.Practices.Unity
{
    public class UnityContainer : IUnityContainer
    {
        private readonly global::Unity.IUnityContainer _container = new global::Unity.UnityContainer();

        public void Dispose() => _container.Dispose();

        public IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager = null) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(_container, lifetimeManager?.Create());
            return this;
        }

        public IUnityContainer RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager = null) where TTo : TFrom
        {
            global::Unity.UnityContainerExtensions.RegisterType<TFrom, TTo>(_container, name, lifetimeManager?.Create());
            return this;
        }

        public T Resolve<T>() => global::Unity.UnityContainerExtensions.Resolve<T>(_container);

        public T Resolve<T>(string name) => global::Unity.UnityContainerExtensions.Resolve<T>(_container, name);
    }
}

// Stand-in for Microsoft.Practices.Unity: the container interface the callers use, served by Unity 5.
namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : System.IDisposable
    {
        IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager = null) where TTo : TFrom;

        IUnityContainer RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager = null) where TTo : TFrom;

        T Resolve<T>();

        T Resolve<T>(string name);
    }
}

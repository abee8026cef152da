// Stand-in for Microsoft.Practices.Unity: a registration's lifetime, handed on to Unity 5's own.
namespace Microsoft.Practices.Unity
{
    public abstract class LifetimeManager
    {
        internal abstract global::Unity.Lifetime.ITypeLifetimeManager Create();
    }
}

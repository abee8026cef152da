// Stand-in for Microsoft.Practices.Unity: one shared instance per container, handed on to Unity 5.
namespace Microsoft.Practices.Unity
{
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.ITypeLifetimeManager Create() => new global::Unity.Lifetime.ContainerControlledLifetimeManager();
    }
}

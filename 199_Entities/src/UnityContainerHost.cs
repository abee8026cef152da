using System;
using Unity;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class UnityContainerHost
{
    /// <summary>
    /// Lazy initialisation builds the container once, and is thread-safe by default.
    /// </summary>
    private static readonly Lazy<UnityContainerHost> _instance =
        new Lazy<UnityContainerHost>(() => new UnityContainerHost());

    private readonly IUnityContainer _container;

    private UnityContainerHost()
    {
        // Registration happens in the constructor, so every resolve sees the full registration
        // set.
        _container = new UnityContainer();
        RegisterDependencies();
    }
}

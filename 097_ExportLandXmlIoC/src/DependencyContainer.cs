namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using Unity;

internal sealed partial class DependencyContainer
{
    private readonly IUnityContainer _container;

    /// <summary>
    /// Lazy creation builds the container once, on first use, and is thread-safe by default.
    /// </summary>
    private static readonly Lazy<DependencyContainer> _instance =
        new Lazy<DependencyContainer>(() => new DependencyContainer());

    private DependencyContainer()
    {
        _container = new UnityContainer();
        // Types are registered in the constructor, so they are in place before the singleton is
        // handed out.
        RegisterTypes();
    }
}

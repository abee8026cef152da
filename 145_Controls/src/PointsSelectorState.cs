using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointsSelectorState : IMessageNotifier
{
    /// <summary>
    /// Injected registry manager; the tool key starts unset and is nullable.
    /// </summary>
    private readonly IRegistryManager _registryManager;
    private string? _toolKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="PointsSelectorState"/> class with the specified base registry manager.
    /// </summary>
    /// <param name="registryManager">The base registry manager.</param>
    public PointsSelectorState(IRegistryManager registryManager)
    {
        _registryManager = registryManager;
    }
}

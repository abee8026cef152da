using System.Diagnostics;
using System.IO;
using CurveDrawerNS.Entities.RegistryManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The guide picture that the user keeps at a path of his choice (stored in the registry): shown
/// while a tool waits for its first pick, when guides are switched on and the file is there.
/// </summary>
internal sealed class SavedPathRegistry : OverlayController
{
    private readonly IRegistryManager _registryManager;
    private Process _viewer;

    public SavedPathRegistry(IRegistryManager registryManager)
    {
        _registryManager = registryManager;
    }

    public void Show()
    {
        if (_viewer != null || !_registryManager.GetStatus()) return;
        var path = _registryManager.GetPath();
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
        _viewer = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    public void Hide()
    {
        if (_viewer is null) return;
        if (!_viewer.HasExited) _viewer.CloseMainWindow();
        _viewer = null;
    }
}

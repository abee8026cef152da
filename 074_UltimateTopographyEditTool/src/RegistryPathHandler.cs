#region

using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

internal sealed class RegistryPathHandler : IViewOpener
{
    private readonly IRegistryManager _manager;
    private string _savedPath;

    public RegistryPathHandler(IRegistryManager manager)
    {
        _manager = manager;
    }

    /// <summary>
    /// Stores the default value of the key, clears it, and records both the path and a disabled
    /// status with the manager. Nothing happens when the key is missing, and _savedPath stays null
    /// in that case.
    /// </summary>
    public void Disable()
    {
        _savedPath = null;
        var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RALVAVO\HELIOS4_TPT", true);
        if (key == null) return;
        _savedPath = key.GetValue(string.Empty) as string;
        key.SetValue(string.Empty, string.Empty);
        _manager.SavePath(_savedPath);
        _manager.SaveStatus(false);
    }

    public void Close()
    {
        // Writes back the value held from the last Disable; nothing is written when none is held.
        if (_savedPath == null) return;
        Enable(_savedPath);
    }

    public void Enable(string defaultValue)
    {
        var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RALVAVO\HELIOS4_TPT", true);
        if (key == null) return;
        key.SetValue(string.Empty, defaultValue);
        _manager.SaveStatus(true);
    }
}

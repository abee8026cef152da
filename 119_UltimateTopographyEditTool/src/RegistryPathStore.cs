using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
///     Сохраняет и восстанавливает путь, записанный в реестре
/// </summary>
internal sealed class RegistryPathStore : IStatusBar
{
      private readonly IRegistryManager _registryManager;
      private string _savedPath;

      public RegistryPathStore(IRegistryManager registryManager)
      {
            _registryManager = registryManager;
      }

      public void ClearStatus()
      {
            // Cleared first so that, if the key is missing, ShowStatus later writes null rather
            // than a stale path.
            _savedPath = null;
            var key = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193609477), true);
            if (key == null)
                  return;

            // Saves the key's default value, then blanks it; ShowStatus writes the saved value
            // back.
            _savedPath = key.GetValue(string.Empty) as string;
            key.SetValue(string.Empty, string.Empty);
            _registryManager.SavePath(_savedPath);
            _registryManager.SaveStatus(false);
      }

      public void ShowStatus()
      {
            // Restores whatever ClearStatus captured; calling it without a prior ClearStatus
            // writes null.
            ClearStatus(_savedPath);
      }

      public void ClearStatus(string path)
      {
            var key = Registry.CurrentUser.OpenSubKey(StringResolver.Lookup2(-1193609477), true);
            if (key == null)
                  return;

            key.SetValue(string.Empty, path);
            _registryManager.SaveStatus(true);
      }
}

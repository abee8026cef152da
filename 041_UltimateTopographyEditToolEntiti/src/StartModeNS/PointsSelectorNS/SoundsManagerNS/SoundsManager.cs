using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS
{
    /// <summary>
    /// Mutes the asterisk alert sound by blanking its registry value, saving the previous path and
    /// a restored flag through the registry manager.
    /// </summary>
    internal class SoundsManager : ISoundsManager
    {
        private readonly IRegistryManager _registryManager;
        private string _prevSoundPath;

        public SoundsManager(IRegistryManager registryManager)
        {
            _registryManager = registryManager;
        }

        public void Mute()
        {
            // Cleared first so a missing key leaves nothing stale for UnMute to restore.
            _prevSoundPath = null;

            var key = Registry.CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\.Default\SystemAsterisk\.Current", true);
            if (key == null)
                return;

            var currentPath = key.GetValue(string.Empty) as string;
            // A blank value means an earlier Mute already blanked the sound, so the path it saved
            // is kept rather than overwritten with the blank.
            if (currentPath == string.Empty)
            {
                _prevSoundPath = _registryManager.GetPath();
                return;
            }

            _prevSoundPath = currentPath;
            _registryManager.SavePath(_prevSoundPath);
            key.SetValue(string.Empty, string.Empty);
            _registryManager.SaveStatus(false);
        }

        public void UnMute()
        {
            // Writes back to the asterisk key that Mute blanked; with no path captured nothing is
            // written.
            if (_prevSoundPath == null)
                return;

            SetDefaultAlarmSound(_prevSoundPath);
        }

        public void SetDefaultAlarmSound(string path)
        {
            var key = Registry.CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\.Default\SystemAsterisk\.Current", true);
            if (key == null)
                return;

            key.SetValue(string.Empty, path);
            _registryManager.SaveStatus(true);
        }
    }
}

using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS
{
    /// <summary>
    /// Sounds manager.
    /// </summary>
    internal class SoundsManager : ISoundsManager
    {
        /// <summary>
        /// Registry manager.
        /// </summary>
        private readonly IRegistryManager _registryManager;


        /// <summary>
        /// Previos sound path.
        /// </summary>
        private string _prevSoundPath;


        /// <inheritdoc/>
        public SoundsManager(IRegistryManager registryManager)
        {
            _registryManager = registryManager;
        }


        /// <inheritdoc/>
        public void Mute()
        {
            // Cleared first so that a missing scheme key leaves nothing stale for a later UnMute
            // to restore.
            _prevSoundPath = null;

            var registryKey = Registry
                .CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\.Default\SystemAsterisk\.Current", true);

            if (registryKey is null)
                return;

            // The key's default (unnamed) value holds the sound file path; it is saved to the
            // registry before blanking so it survives a restart of the application.
            var currentPath = registryKey.GetValue(string.Empty) as string;

            // A blank value means an earlier Mute (of this or another instance) already blanked
            // the sound, so the path it saved is kept rather than overwritten with the blank.
            if (currentPath == string.Empty)
            {
                _prevSoundPath = _registryManager.GetPath();
                return;
            }

            _prevSoundPath = currentPath;

            _registryManager.SavePath(_prevSoundPath);
            _registryManager.SaveStatus(true);
            // An empty default value makes Windows play no sound for this event.
            registryKey.SetValue(string.Empty, string.Empty);
        }


        /// <inheritdoc/>
        public void UnMute()
        {
            // Restores only what the last Mute in this instance captured; if Mute found no key,
            // nothing is written.
            if (_prevSoundPath is null)
                return;

            SetDefaultAlarmSound(_prevSoundPath);
        }


        /// <inheritdoc/>
        public void SetDefaultAlarmSound(string path)
        {
            // This writes to the SystemAsterisk event key, the one Mute blanks.
            var registryKey = Registry
                .CurrentUser.OpenSubKey(@"AppEvents\Schemes\Apps\.Default\SystemAsterisk\.Current", true);

            if (registryKey is null)
                return;

            registryKey.SetValue(string.Empty, path);
            // The flag is cleared even though the value written may differ from the one saved by
            // Mute.
            _registryManager.SaveStatus(false);
        }
    }
}

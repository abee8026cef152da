using Microsoft.Win32;

namespace TreeAreaOutline.Utilities
{
    /// <summary>
    /// Silences the system's asterisk sound, which the host plays at every cancelled pick, while the
    /// pick loop runs, and gives it back afterwards.
    /// </summary>
    public class SoundManager
    {
        private const string AsteriskKey = @"AppEvents\Schemes\Apps\.Default\SystemAsterisk\.Current";
        private string previousSound;
        private bool isMuted;

        public void Mute()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(AsteriskKey, true))
            {
                if (key == null || isMuted)
                {
                    return;
                }

                previousSound = key.GetValue(string.Empty) as string;
                key.SetValue(string.Empty, string.Empty);
                isMuted = true;
            }
        }

        public void UnMute()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(AsteriskKey, true))
            {
                if (key == null || !isMuted)
                {
                    return;
                }

                key.SetValue(string.Empty, previousSound ?? string.Empty);
                isMuted = false;
            }
        }
    }
}

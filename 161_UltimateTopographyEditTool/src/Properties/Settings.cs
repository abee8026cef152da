using System.Configuration;

namespace UltimateTopographyEditTool.Properties
{
    /// <summary>
    /// The tool's application settings: how long (ms) the add-lines tool walks along joined curves
    /// before it stops, 5 s as 041's walk has it.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("5000")]
        public int GeometryRecognisingTimeout
        {
            get => (int)this[nameof(GeometryRecognisingTimeout)];
            set => this[nameof(GeometryRecognisingTimeout)] = value;
        }
    }
}

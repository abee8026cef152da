/*
 * Holds one shared string setting, the plugin's resources path.
 */
namespace PasteRailing.Common
{
    internal static class PluginSettings
    {
        public static string ResourcesPath = @"https://addins.example/Addins/PasteRailing";
    }
}

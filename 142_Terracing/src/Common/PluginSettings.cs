/*
 * Holds one mutable static folder path for plugin resources.
 */
namespace Terracing.Common
{
    internal static class PluginSettings
    {
        public static string ResourcesPath = "C:\\Dropbox\\Dropbox\\Resources";
    }
}

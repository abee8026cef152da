/*
 * Holds a hard-coded, writable path to a shared resources folder.
 */
namespace ViewRangeControl.Common
{
    internal static class PluginSettings
    {
        public static string ResourcesPath = "C:\\Dropbox\\Dropbox\\Resources";
    }
}

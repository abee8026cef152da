using System.IO;

namespace PluginLib.Utils
{
    public static class Function
    {
        /// <summary>
        /// A written file with the name it was written under (without its extension), by which a
        /// caller finds the file it exported.
        /// </summary>
        public static (string path, string TimeWrite) TimeWriteFile(string path) => (path, Path.GetFileNameWithoutExtension(path));
    }
}

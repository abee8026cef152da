using System.IO;

namespace ModifyTopography.Common
{
    /// <summary>
    /// The tool's translations, read from its language file (Lang/ModifyTopography.json beside the
    /// program) on first use. Without the file it gives null, and callers fall back to the lang
    /// resources.
    /// </summary>
    internal static class MLService
    {
        private static string _langFolderName = "Lang";
        private static string _jsonFile = "ModifyTopography.json";

        public static MultiLan.MultiLan ML;
        private static bool _isLoaded;

        public static string Translate(string variableName)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                string folder = Path.GetDirectoryName(typeof(MLService).Assembly.Location) ?? string.Empty;
                string jsonPath = Path.Combine(folder, _langFolderName, _jsonFile);
                if (File.Exists(jsonPath))
                    ML = new MultiLan.MultiLan(jsonPath);
            }

            return ML?.Translate(variableName);
        }
    }
}

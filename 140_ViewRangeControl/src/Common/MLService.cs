/*
 * Loads the translation file and looks up localized strings. Init first searches upward from the
 * add-in's folder for an "Environment" folder holding Lang/ViewRangeControl.json. If that fails
 * and ML is still null, it tries a Lang folder beside the folder named by the DROPBOX_PATH
 * environment variable. Translate uses the loaded MultiLan when present and otherwise falls back
 * to the embedded lang resources. It returns an empty string whenever nothing is found.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ViewRangeControl.Common
{
    internal static class MLService
    {
        public static MultiLan.MultiLan ML;

        private static string _langFolderName = "Lang";
        private static string _jsonFile = "ViewRangeControl.json";

        public static void Init() {
            var folder = FindFolderAbove(targetFolderName: "Environment", maxDepth: 10);
            if (folder?.Exists == true) {
                var langDir = folder.GetDirectories()
                    .FirstOrDefault(x => x.Name.ToLower().Equals(_langFolderName.ToLower()));
                if (langDir?.Exists == true) {
                    string jsonPath = Path.Combine(langDir.FullName, _jsonFile);
                    if (File.Exists(jsonPath)) {
                        ML = new MultiLan.MultiLan(jsonPath);
                    }
                }
            }
            // The fallback uses the parent of DROPBOX_PATH; for example, D:\Work\Box resolves to
            // D:\Work\Lang\ViewRangeControl.json.
            if (ML == null) {
                string dbPath = System.Environment.GetEnvironmentVariable("DROPBOX_PATH");
                if (!string.IsNullOrWhiteSpace(dbPath)) {
                    var dir = Directory.GetParent(dbPath);
                    if (dir?.Exists == true) {
                        string jsonPath = Path.Combine(dir.FullName, _langFolderName, _jsonFile);
                        if (File.Exists(jsonPath)) {
                            ML = new MultiLan.MultiLan(jsonPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find folder by starting from location of running assembly and going up
        /// </summary>
        private static DirectoryInfo FindFolderAbove(string targetFolderName, int maxDepth = 10) {
            string startingLocation = Assembly.GetExecutingAssembly()?.Location;
            if (string.IsNullOrWhiteSpace(startingLocation))
                return null;

            string startingDirectoryPath = Path.GetDirectoryName(startingLocation);
            if (string.IsNullOrWhiteSpace(startingDirectoryPath))
                return null;

            var directory = new DirectoryInfo(startingDirectoryPath);
            int depth = 0;
            while (directory != null) {
                // depth counts directories already checked, so with maxDepth 10 at most ten are
                // examined: the assembly folder and nine ancestors.
                if (depth >= maxDepth)
                    return null;

                string candidate = Path.Combine(directory.FullName, targetFolderName);

                if (Directory.Exists(candidate))
                    return new DirectoryInfo(candidate);

                // Parent is null at the drive root, which ends the loop when no match exists below
                // the depth limit.
                directory = directory.Parent;
                depth++;
            }
            return null;
        }

        /// <summary>
        /// A missing key, a blank resource value or any exception all produce string.Empty, never
        /// null.
        /// </summary>
        public static string Translate(string variableName) {
            try {
                if (ML != null)
                    return ML.Translate(variableName);
                string translatedText = string.Empty;
                try {
                    translatedText = Properties.lang.ResourceManager?.GetString(variableName);
                } catch { }
                return string.IsNullOrWhiteSpace(translatedText) ? string.Empty : translatedText;
            } catch { }
            return string.Empty;
        }
    }
}

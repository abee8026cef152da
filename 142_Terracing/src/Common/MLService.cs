/*
 * Loads translations from a JSON language file and answers lookups, falling back to the compiled
 * string resources. Init must run before Translate for the file to be used; until then, or when no
 * file is found, ML stays null and only the resources answer. Init first searches upward from the
 * running assembly's folder for an "Environment" directory with a "Lang" subfolder holding the
 * file. Failing that, it tries a "Lang" folder next to the folder named by the DROPBOX_PATH
 * environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Terracing.Common
{
    internal static class MLService
    {
        private static string _langFolderName = "Lang";
        private static string _jsonFile = "Terracing.json";

        public static MultiLan.MultiLan ML;

        // 1) Loads lang from: .../Revit/Addins/<year>/Environment/Lang/Terracing.json
        // 2) Falls back to Dropbox lang: Dropbox/Lang/Terracing.json
        public static void Init()
        {
            // Nearest Directory named "Environment" 
            DirectoryInfo envDir = FindFolderAbove("Environment", 10);
            // FindFolderAbove returns null when nothing matches, and the null-conditional
            // comparison treats that as not found.
            if (envDir?.Exists == true)
            {
                // Both names are lowercased, so "lang", "Lang" or "LANG" all match, and the first
                // match found wins.
                DirectoryInfo langDir = envDir.GetDirectories()
                    .FirstOrDefault(x => x.Name.ToLower().Equals(_langFolderName.ToLower()));

                if (langDir?.Exists == true)
                {
                    string jsonPath = Path.Combine(langDir.FullName, _jsonFile);
                    if (File.Exists(jsonPath))
                        ML = new MultiLan.MultiLan(jsonPath);
                }
            }

            // 2) Fallback to Dropbox: DROPBOX_PATH is typically ...\Dropbox\Apps
            if (ML == null)
            {
                string dropboxApps = System.Environment.GetEnvironmentVariable("DROPBOX_PATH");
                if (!string.IsNullOrWhiteSpace(dropboxApps))
                {
                    // GetParent moves one level up, so a value ending in ...\Dropbox\Apps looks
                    // for ...\Dropbox\Lang\Terracing.json.
                    DirectoryInfo rootDir = Directory.GetParent(dropboxApps); // Dropbox
                    if (rootDir?.Exists == true)
                    {
                        string jsonPath = Path.Combine(rootDir.FullName, _langFolderName, _jsonFile);
                        if (File.Exists(jsonPath))
                            ML = new MultiLan.MultiLan(jsonPath);
                    }
                }
            }
        }

        private static DirectoryInfo FindFolderAbove(string targetFolderName, int maxDepth = 10)
        {
            string asmDir = System.Reflection.Assembly.GetExecutingAssembly()?.Location;
            if (string.IsNullOrWhiteSpace(asmDir))
                return null;

            string startDir = Path.GetDirectoryName(asmDir);
            if (string.IsNullOrWhiteSpace(startDir))
                return null;

            DirectoryInfo current = new DirectoryInfo(startDir);

            // Depth 0 checks the assembly folder itself, so at most ten folders are tried; the
            // loop ends early at the drive root, where Parent is null.
            for (int depth = 0; current != null && depth < maxDepth; depth++)
            {
                string candidate = Path.Combine(current.FullName, targetFolderName);
                if (Directory.Exists(candidate))
                    return new DirectoryInfo(candidate);

                current = current.Parent;
            }

            return null;
        }

        // Translates a variable in lang files, falling back to the .resx resources
        public static string Translate(string variableName)
        {
            // Translate never throws: any failure or missing key yields an empty string.
            try
            {
                if (ML != null)
                {
                    string value = ML.Translate(variableName);
                    // Only null counts as not found here; an empty string from the file is
                    // returned rather than falling back.
                    if (value != null)
                        return value;
                }

                string rValue = string.Empty;
                try
                {
                    rValue = Properties.lang.ResourceManager?.GetString(variableName);
                }
                catch { }
                // Whitespace-only resource values are returned as an empty string.
                return string.IsNullOrWhiteSpace(rValue) ? string.Empty : rValue;
            }
            catch { }

            return string.Empty;
        }
    }
}

/*
 * Loads a translation file once and serves translated strings. LoadMultiLan first searches up from
 * the assembly's folder for a named folder, then opens the translation file in the first subfolder
 * DirectoryFilter accepts. Failing that, it tries a folder under the parent of the path held in an
 * environment variable. Translate uses the loaded file, or else the assembly's resource strings,
 * and gives an empty string on any miss or failure.
 */
using DisperseElementsNew.Properties;
using Autodesk.Revit.UI;
using System.IO;
using System.Reflection;
using System.Linq;
using System;

internal static partial class LocalizationHelper
{
    /// <summary>
    /// Null until LoadMultiLan finds a file; it stays null if every lookup fails or throws.
    /// </summary>
    public static MultiLan.MultiLan multiLan;

    private static string localizationFolderName = ConstantPool.adp(469154765);

    private static string localizationFileName = ConstantPool.adp(469154806);

    public static void LoadMultiLan()
    {
        try
        {
            // Searches the assembly's folder and its parents, at most 10 levels.
            DirectoryInfo baseDirectory = FindDirectoryUpwards(ConstantPool.adp(469154711), 10);
            if (baseDirectory?.Exists == true)
            {
                // Takes the first subfolder whose name passes DirectoryFilter.aba; the predicate
                // delegate is made once and cached.
                DirectoryInfo languageDirectory = baseDirectory.GetDirectories().FirstOrDefault(DirectoryFilter.directoryPredicate ?? (DirectoryFilter.directoryPredicate = new Func<DirectoryInfo, bool>(DirectoryFilter.instance.aba)));
                if (languageDirectory?.Exists == true)
                {
                    string filePath = Path.Combine(languageDirectory.FullName, localizationFileName);
                    if (File.Exists(filePath))
                    {
                        multiLan = new MultiLan.MultiLan(filePath);
                    }
                }
            }
            // The fallback runs only when the first search loaded no file.
            if (multiLan == null)
            {
                string variableValue = System.Environment.GetEnvironmentVariable(ConstantPool.adp(469154697));
                if (!string.IsNullOrWhiteSpace(variableValue))
                {
                    // Looks under the parent of the variable's path, joined with the localization
                    // folder and file names.
                    DirectoryInfo parentDirectory = Directory.GetParent(variableValue);
                    if (parentDirectory?.Exists == true)
                    {
                        string filePath = Path.Combine(parentDirectory.FullName, localizationFolderName, localizationFileName);
                        if (File.Exists(filePath))
                        {
                            multiLan = new MultiLan.MultiLan(filePath);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private static DirectoryInfo FindDirectoryUpwards(string directoryName, int maxDepth)
    {
        string assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
        if (string.IsNullOrWhiteSpace(assemblyLocation))
        {
            return null;
        }
        string assemblyDirectory = Path.GetDirectoryName(assemblyLocation);
        if (string.IsNullOrWhiteSpace(assemblyDirectory))
        {
            return null;
        }
        DirectoryInfo current = new DirectoryInfo(assemblyDirectory);
        // Depth 0 is the assembly's own folder, so maxDepth 10 checks it and up to 9 parents;
        // passing the filesystem root also ends with null.
        for (int depth = 0; current != null; depth++)
        {
            if (depth >= maxDepth)
            {
                return null;
            }
            string candidate = Path.Combine(current.FullName, directoryName);
            if (Directory.Exists(candidate))
            {
                return new DirectoryInfo(candidate);
            }
            current = current.Parent;
        }
        return null;
    }

    public static string Translate(string key)
    {
        try
        {
            if (multiLan != null)
            {
                // Once a file is loaded, its answer is returned as is and resources are not
                // consulted.
                return multiLan.Translate(key);
            }
            string text = string.Empty;
            try
            {
                text = LocalizedStrings.ResourceManager?.GetString(key);
            }
            catch
            {
            }
            // Missing, null or whitespace-only resource text comes back as an empty string.
            return string.IsNullOrWhiteSpace(text) ? string.Empty : text;
        }
        catch
        {
            return string.Empty;
        }
    }

    [Serializable]
    private sealed partial class DirectoryFilter
    {
        public static Func<DirectoryInfo, bool> directoryPredicate;

        public static readonly DirectoryFilter instance;

        static DirectoryFilter()
        {
            instance = new DirectoryFilter();
        }

        /// <summary>
        /// The language folder in the shared folder, as the other tools of the suite find it.
        /// </summary>
        internal bool aba(DirectoryInfo directory) => directory.Name.EndsWith("RENDAVIA");
    }
}

/*
 * Finds and loads a MultiLan translation file when LoadTranslationFile runs, and then answers
 * Translate lookups from it. Until a file has been loaded, Translate falls back to the project's
 * LangResources resource strings. The public translations field is the only state the two methods
 * share, so LoadTranslationFile must run first for the file to be used.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ImportList.Properties;

namespace ImportList; // the import list's own localizer: other parts hold global classes of the same name

/// <summary>
/// Localization Library Class
/// </summary>
internal static class Localizer
{

    /// <summary>
    /// Localization data file name
    /// </summary>
    private static string strDataFileName = "MultiLan.xml";

    /// <summary>
    /// Localization data folder name
    /// </summary>
    private static string strDataFolderName = "Data";

    /// <summary>
    /// Reference to localization class
    /// </summary>
    public static MultiLan.MultiLan translations;

    /// <summary>
    /// Tries two locations in turn. The first is a Data folder inside an AdWindow folder, found by
    /// walking up from the assembly. The second, tried only if nothing was loaded, is a Data folder
    /// beside the path held in an environment variable. If neither file exists, translations is
    /// left unchanged.
    /// </summary>
    public static void LoadTranslationFile()
    {
        // Define paths
        DirectoryInfo diAssemblyFolder = GetParentDirectory("AdWindow", 10);
        if (diAssemblyFolder != null) if (diAssemblyFolder.Exists)
            {
                // string.Equals is ordinal here, so the Data folder name must match exactly,
                // including case.
                DirectoryInfo diSourceFolder = diAssemblyFolder.GetDirectories().FirstOrDefault(_v => (_v.Name.Equals(strDataFolderName))); if (diSourceFolder != null) if (diSourceFolder.Exists)
                    {
                        string strResourcePath = Path.Combine(diSourceFolder.FullName, strDataFileName); if (File.Exists(strResourcePath)) translations = new MultiLan.MultiLan(strResourcePath);
                    }
            }
        // Check environment variable path
        if (translations == null)
        {
            string strAssemblyPath = System.Environment.GetEnvironmentVariable("ArchExtentions-13.2.0.0");
            if (string.IsNullOrWhiteSpace(strAssemblyPath) == false)
            {
                // The variable's value is treated as a path, and its parent directory is expected
                // to hold the Data folder.
                DirectoryInfo diAssemblyFolderEnvironment = Directory.GetParent(strAssemblyPath);
                if (diAssemblyFolderEnvironment != null && diAssemblyFolderEnvironment.Exists)
                {
                    string strResourcePath = Path.Combine(diAssemblyFolderEnvironment.FullName, strDataFolderName, strDataFileName);
                    if (File.Exists(strResourcePath))
                    {
                        translations = new MultiLan.MultiLan(strResourcePath);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the assembly's own folder first and then each parent, so at most
    /// _iMaximumTraverseCount folders are examined. It returns null when the assembly has no
    /// location or the walk passes the root.
    /// </summary>
    private static DirectoryInfo GetParentDirectory(string _strTargetDirectory, int _iMaximumTraverseCount)
    {
        string strAssemblyPath = Assembly.GetExecutingAssembly()?.Location;
        if (string.IsNullOrWhiteSpace(strAssemblyPath)) return null;
        string strAssembliFolderPath = Path.GetDirectoryName(strAssemblyPath);
        if (string.IsNullOrWhiteSpace(strAssembliFolderPath)) return null;
        DirectoryInfo diStart = new DirectoryInfo(strAssembliFolderPath); for (int i = 0; i < _iMaximumTraverseCount; i++)
        {
            string strFullPathFolder = Path.Combine(diStart.FullName, _strTargetDirectory);
            if (Directory.Exists(strFullPathFolder)) return new DirectoryInfo(strFullPathFolder);
            diStart = diStart.Parent; if (diStart == null) return null;
        }
        return null;
    }
    /// <summary>
    /// In the resource fallback, a missing key or a whitespace-only value yields an empty string.
    /// Any exception from either path also yields an empty string.
    /// </summary>
    public static string Translate(string _strChar)
    {
        try
        {
            if (translations != null)
            {
                return translations.Translate(_strChar);
            }
            else
            {
                string _strResourceChar = string.Empty;
                try
                {
                    _strResourceChar = LangResources.ResourceManager?.GetString(_strChar);
                }
                catch
                {

                }
                return string.IsNullOrWhiteSpace(_strResourceChar) ? string.Empty : _strResourceChar;
            }
        }
        catch
        {
            return string.Empty;
        }
    }
}

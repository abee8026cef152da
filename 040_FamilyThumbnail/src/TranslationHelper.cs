/*
 * Loads a MultiLan translator from FamilyThumbnail.json and serves translations, falling back to
 * compiled resources. InitializeTranslator first walks up from the executing assembly looking for
 * a FamilyThumbnailAddin directory holding a FamilyThumbnailLanguages folder; only if that sets no
 * translator does it try the same folder beside the parent of the UnityInstallPath environment
 * variable. Translate uses the translator when loaded, so it must run after InitializeTranslator
 * to reach the JSON file.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System;

namespace FamilyThumbnail; // the thumbnail tool's own translator: 011 holds another global TranslationHelper

internal static class TranslationHelper
{
    /// <summary>
    /// Stays null when neither location holds the file, which sends Translate to the resources.
    /// </summary>
    public static MultiLan.MultiLan Translator;
    private static string langFolder = "FamilyThumbnailLanguages";
    private static string langFileName = "FamilyThumbnail.json";

    public static void InitializeTranslator()
    {
        // Checks at most ten directories, starting with the assembly's own.
        DirectoryInfo addinFolder = GetParentFolderPath(specificParent: "FamilyThumbnailAddin", levelsUp: 10);

        if (addinFolder?.Exists ?? false)
        {
            DirectoryInfo languageFolder = addinFolder
                .GetDirectories()
                .FirstOrDefault(x => x.Name == langFolder);

            if (languageFolder?.Exists ?? false)
            {
                var repoWithinUnitylstallFolder = Path.Combine(languageFolder.FullName, langFileName);

                if (File.Exists(repoWithinUnitylstallFolder))
                {
                    Translator = new MultiLan.MultiLan(repoWithinUnitylstallFolder);
                }
            }
        }

        if (Translator == null)
        {
            string unity88 = System.Environment.GetEnvironmentVariable("UnityInstallPath");

            if (!string.IsNullOrWhiteSpace(unity88))
            {
                // GetParent of "D:\x\y" gives "D:\x", but with a trailing separator it gives
                // "D:\x\y" itself, so the language folder is looked for one level lower.
                DirectoryInfo unityNestedInstallPath = Directory.GetParent(unity88);

                if (unityNestedInstallPath?.Exists ?? false)
                {
                    string interopLangFile = Path.Combine(unityNestedInstallPath.FullName, langFolder, langFileName);
                    if (File.Exists(interopLangFile))
                    {
                        Translator = new MultiLan.MultiLan(interopLangFile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first child named specificParent found in the assembly directory or an ancestor;
    /// with levelsUp 10, levelCount 0 to 9 covers the assembly directory and nine ancestors, and
    /// reaching the filesystem root ends the loop with null.
    /// </summary>
    private static DirectoryInfo GetParentFolderPath(string specificParent, int levelsUp)
    {
        string currentAssemblyFileFullPath = Assembly
            .GetExecutingAssembly()
            ?.Location;

        // Location is empty for an assembly loaded from bytes, so no search is made then.
        if (string.IsNullOrWhiteSpace(currentAssemblyFileFullPath))
        {
            return null;
        }

        string currentAssemblyDirectory = Path.GetDirectoryName(currentAssemblyFileFullPath);

        if (string.IsNullOrWhiteSpace(currentAssemblyDirectory))
        {
            return null;
        }

        DirectoryInfo addinDirectory = new DirectoryInfo(currentAssemblyDirectory);

        int levelCount = 0;

        while (addinDirectory != null)
        {
            if (levelCount >= levelsUp)
            {
                return null;
            }

            string unityPath = Path.Combine(addinDirectory.FullName, specificParent);

            if (Directory.Exists(unityPath))
            {
                return new DirectoryInfo(unityPath);
            }

            addinDirectory = addinDirectory.Parent;
            levelCount++;
        }

        return null;
    }
    /// <summary>
    /// Never throws: any exception yields an empty string. The resource path turns null or
    /// whitespace into an empty string, while the translator's result is returned unchanged.
    /// </summary>
    public static string Translate(string resourceKey)
    {            
        string englishDicVal;

        try
        {
            if (Translator != null)
            {
                return Translator.Translate(resourceKey);
            }
            else
            {
                englishDicVal = string.Empty;
                try
                {
                    englishDicVal = global::FamilyThumbnail.Properties.lang
                                    .ResourceManager
                                    ?.GetString(resourceKey);
                }
                catch { }
                return string.IsNullOrWhiteSpace(englishDicVal) ? string.Empty : englishDicVal;
            }

        }
        catch { }
        return string.Empty;
    }
}

/*
 * Loads a translation file into the shared Translator and looks up localized strings through it.
 * LoadTranslator must run first; until a file is loaded, Localize falls back to the project's
 * resource strings. The file is sought first in a RootFolder directory found by walking up from
 * the assembly's folder. It is then sought in a language folder next to the path named by an
 * environment variable. If neither search finds it, Translator stays null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

internal static class LanguageLoader
{
    /// <summary>
    /// Translator stays null until LoadTranslator finds an existing file.
    /// </summary>
    public static MultiLan.MultiLan Translator = null;

    private static string languageFolder = ReportText.LanguageName;
    private static string languageFile = ReportText.LanguageFile;

    /// <summary>
    /// import language txt
    /// </summary>
    public static void LoadTranslator()
    {
        //level 1
        DirectoryInfo level1 = FindDirectoryUpward("RootFolder", 10);
        if (level1?.Exists == true)
        {
            // Only the first subfolder whose name contains ReportText.AAWFolder is checked, so
            // when several names match, the others are never searched.
            DirectoryInfo list = level1.GetDirectories().FirstOrDefault(x => x.Name.Contains(ReportText.AAWFolder));
            if (list?.Exists == true)
            {
                string filepath = Path.Combine(list.FullName, languageFile);
                if (File.Exists(filepath))
                {
                    Translator = new MultiLan.MultiLan(filepath);
                }
            }
        }

        // This fallback runs only when the RootFolder search found no file.
        if (Translator == null)
        {
            string envdir = System.Environment.GetEnvironmentVariable(ReportText.LangAAW);
            if (!string.IsNullOrWhiteSpace(envdir))
            {
                // Takes the parent of the path held in the variable and looks inside it for
                // languageFolder/languageFile.
                DirectoryInfo assemblydir = Directory.GetParent(envdir);
                if (assemblydir?.Exists == true)
                {
                    string langdir = Path.Combine(assemblydir.FullName, languageFolder, languageFile);
                    if (File.Exists(langdir))
                    {
                        Translator = new MultiLan.MultiLan(langdir);
                    }
                }
            }
        }
    }

    private static DirectoryInfo FindDirectoryUpward(string folderName, int maxLevels)
    {
        string location = Assembly.GetExecutingAssembly()?.Location;
        if (string.IsNullOrWhiteSpace(location))
        {
            return null;
        }

        string directory = Path.GetDirectoryName(location);
        if (string.IsNullOrWhiteSpace(directory))
        {
            return null;
        }

        DirectoryInfo current = new DirectoryInfo(directory);
        // The variable level counts the directories already checked. With maxLevels 10, the
        // assembly folder and at most nine ancestors are tried. The search also stops with null
        // once the drive root has no parent.
        for (int level = 0; current != null; level++)
        {
            if (level >= maxLevels)
            {
                return null;
            }

            string candidate = Path.Combine(current.FullName, folderName);
            if (Directory.Exists(candidate))
            {
                return new DirectoryInfo(candidate);
            }

            current = current.Parent;
        }

        return null;
    }

    public static string Localize(string keyword)
    {
        try
        {
            if (Translator != null)
            {
                return Translator.Translate(keyword);
            }
            else
            {
                string str;

                try
                {
                    str = prjAAWProperties.Properties.lang.ResourceManager?.GetString(keyword);
                }
                catch
                {
                    str = string.Empty;
                }

                // Keys that are missing or blank yield an empty string, not the keyword itself, so
                // callers get no text for unknown keys.
                return string.IsNullOrWhiteSpace(str) ? string.Empty : str;
            }
        }
        catch
        {
            return string.Empty;
        }
    }
}

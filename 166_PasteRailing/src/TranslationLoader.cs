/*
 * Locates a translation file and keeps one MultiLan instance in the shared Translator field for
 * Translate to use. LoadTranslator searches upward from the running assembly's directory for a
 * named directory. Inside it, it looks for a subdirectory whose name contains the language folder
 * name, and then for the file. Failing that, it tries the same folder and file under the parent of
 * a path held in an environment variable. Translate falls back to the project's resource strings
 * when no translator was loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PasteRailing.Properties;

internal static class TranslationLoader
{
    public static MultiLan.MultiLan Translator;
    private static string languageFolderName = StringTable.ik(1298266439);
    private static string languageFileName = StringTable.ik(1298266444);

    public static void LoadTranslator()
    {
        // Looks at most 10 levels up: the assembly directory and its nine nearest ancestors.
        DirectoryInfo searchRoot = FindDirectoryUpwards(StringTable.ik(1298266539), 10);
        var rootExists = searchRoot?.Exists;
        bool hasRoot = rootExists.GetValueOrDefault();
        if (hasRoot)
        {
            // The first subdirectory whose name contains the folder name is taken, so a longer
            // name that includes it also matches.
            DirectoryInfo languageDirectory = searchRoot.GetDirectories().FirstOrDefault(j => j.Name.Contains(languageFolderName));
            var directoryExists = languageDirectory?.Exists;
            bool hasDirectory = directoryExists.GetValueOrDefault();
            if (hasDirectory)
            {
                string filePath = Path.Combine(languageDirectory.FullName, languageFileName);
                bool fileExists = File.Exists(filePath);
                if (fileExists)
                {
                    Translator = new MultiLan.MultiLan(filePath);
                }
            }
        }
        // The environment variable is read only when Translator is still null at this point.
        bool notLoaded = Translator == null;
        if (notLoaded)
        {
            string variableValue = System.Environment.GetEnvironmentVariable(StringTable.ik(1298266553));
            bool hasValue = !string.IsNullOrWhiteSpace(variableValue);
            if (hasValue)
            {
                // The parent of the variable's value is used, so the value itself names an entry
                // that sits next to the language folder.
                DirectoryInfo parent = Directory.GetParent(variableValue);
                var parentExists = parent?.Exists;
                bool hasParent = parentExists.GetValueOrDefault();
                if (hasParent)
                {
                    string fallbackPath = Path.Combine(parent.FullName, languageFolderName, languageFileName);
                    bool fallbackExists = File.Exists(fallbackPath);
                    if (fallbackExists)
                    {
                        Translator = new MultiLan.MultiLan(fallbackPath);
                    }
                }
            }
        }
    }

    private static DirectoryInfo FindDirectoryUpwards(string a, int x)
    {
        // Location is empty for assemblies loaded from bytes, and that ends the search with null.
        string assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
        bool noLocation = string.IsNullOrWhiteSpace(assemblyLocation);
        if (noLocation)
        {
            return null;
        }
        string assemblyDirectory = Path.GetDirectoryName(assemblyLocation);
        bool noDirectory = string.IsNullOrWhiteSpace(assemblyDirectory);
        if (noDirectory)
        {
            return null;
        }
        DirectoryInfo current = new DirectoryInfo(assemblyDirectory);
        int level = 0;
        while (current != null)
        {
            // level counts steps above the assembly directory; with x = 10, levels 0 to 9 are
            // checked, and reaching the file system root ends the loop sooner.
            bool tooDeep = level >= x;
            if (tooDeep)
            {
                return null;
            }
            string candidate = Path.Combine(current.FullName, a);
            bool found = Directory.Exists(candidate);
            if (found)
            {
                return new DirectoryInfo(candidate);
            }
            current = current.Parent;
            level++;
        }

        return null;
    }

    /// <summary>
    /// Uses the loaded translator when there is one. Otherwise it uses the resource lookup, where a
    /// missing, blank or failing lookup gives an empty string rather than null.
    /// </summary>
    public static string Translate(string a)
    {
        try
        {
            bool hasTranslator = Translator != null;
            if (hasTranslator)
            {
                return Translator.Translate(a);
            }
            string text = string.Empty;
            try
            {
                text = LocalizedStrings.ResourceManager?.GetString(a);
            }
            catch
            {
            }
            return string.IsNullOrWhiteSpace(text) ? string.Empty : text;
        }
        catch
        {
        }
        return string.Empty;
    }
}

/*
 * Loads a translation table from a text file and serves translated strings from it.
 * LoadTranslations searches two places in turn: a Revit folder found by walking up from the
 * running assembly, then a locale folder beside the user profile folder. The first existing file
 * wins, and the second source is only tried while Translations is still null. Translate asks that
 * table first and falls back to the compiled resource strings, so it still answers when no file
 * was found or LoadTranslations was never called.
 */
using System;
using System.Linq;
using System.Reflection;

internal static partial class LanguageResources
{
    public static MultiLan Translations = null;
    private static string LocaleFolder = "locale";
    private static string LanguageFile = "en-us.lproj.txt";
    public static void LoadTranslations()
    {
        // get path
        var revitDirectory = default(System.IO.DirectoryInfo);

        {
            revitDirectory = FindDirectoryUpwards("Revit", 10);
            // Takes the first subfolder of the Revit directory that
            // DirectoryFilter.Instance.Matches accepts; the predicate delegate is created once and
            // then reused from ExistsPredicate.
            var languageDirectory = revitDirectory?.Exists == true ? revitDirectory.GetDirectories().FirstOrDefault(DirectoryFilter.ExistsPredicate ?? (DirectoryFilter.ExistsPredicate = new Func<System.IO.DirectoryInfo, bool>(DirectoryFilter.Instance.Matches))) : null;
            if (languageDirectory?.Exists == true)
            {
                var filePath = System.IO.Path.Combine(languageDirectory.FullName, LanguageFile);
                if (System.IO.File.Exists(filePath))
                {
                    Translations = new MultiLan(filePath);
                }
            }
        }

        // other sources
        if (Translations == null)
        {
            var profile = Environment.GetEnvironmentVariable("USERPROFILE");
            if (!string.IsNullOrWhiteSpace(profile))
            {
                var parent = System.IO.Directory.GetParent(profile);
                if (parent?.Exists == true)
                {
                    // The file is looked up in a locale folder next to the profile folder, not
                    // inside it.
                    var filePath = System.IO.Path.Combine(parent.FullName, LocaleFolder, LanguageFile);
                    if (System.IO.File.Exists(filePath))
                    {
                        Translations = new MultiLan(filePath);
                    }
                }
            }
        }
    }
    private static System.IO.DirectoryInfo FindDirectoryUpwards(string name, int maxLevels)
    {
        var location = Assembly.GetExecutingAssembly()?.Location;
        if (string.IsNullOrWhiteSpace(location))
        {
            return null;
        }
        var folder = System.IO.Path.GetDirectoryName(location);
        if (string.IsNullOrWhiteSpace(folder))
        {
            return null;
        }
        var current = new System.IO.DirectoryInfo(folder);
        var depth = 0;
        while (current != null)
        {
            // The assembly folder is depth 0, so with maxLevels 10 at most ten folders (depths 0
            // to 9) are tested before null is returned.
            if (depth >= maxLevels)
            {
                return null;
            }

            var candidate = System.IO.Path.Combine(current.FullName, name);
            if (System.IO.Directory.Exists(candidate))
            {
                return new System.IO.DirectoryInfo(candidate);
            }

            current = current.Parent;
            depth++;
        }

        return null;
    }

    /// <summary>
    /// translation function
    /// </summary>
    public static string Translate(string key)
    {
        // Never returns null: a missing table entry falls through to the resource manager, blank
        // resource text becomes empty, and any exception yields an empty string.
        try
        {
            if (Translations != null)
            {
                var translated = Translations.Translate(key);
                if (translated != null)
                {
                    return translated;
                }
            }

            var text = string.Empty;
            try
            {
                text = Terracing.Properties.lang.ResourceManager?.GetString(key);
            }
            catch
            {
                // ignore
            }

            return string.IsNullOrWhiteSpace(text) ? string.Empty : text;
        }
        catch
        {
        }

        return string.Empty;
    }
    sealed partial class DirectoryFilter
    {
        public static Func<System.IO.DirectoryInfo, bool> ExistsPredicate = null;
        public static readonly DirectoryFilter Instance = new DirectoryFilter();
    }
}

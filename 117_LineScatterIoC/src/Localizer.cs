/*
 * Finds a spreadsheet of translations and answers text lookups from it, falling back to the
 * assembly's string resources. LoadTranslator must run first to fill the shared Translator field.
 * It tries a folder found by walking up from the assembly's directory, then a path built from an
 * environment variable, and leaves Translator null if neither file exists or anything throws.
 * Translate then asks Translator first and the resource manager second, and returns an empty
 * string rather than null or throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LineScatterIoC.Properties;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class Localizer
{
    public static MultiLan.MultiLan Translator;

    private static string RootFolderName = "RevitIoC files";

    /// <summary>
    /// Relative, so Path.Combine keeps the earlier parts; a rooted second argument
    /// would discard them.
    /// </summary>
    private static string LangResourcesFileName = @"Resources\lang.xlsx";

    public static void LoadTranslator()
    {
        try
        {
            // Searches the assembly's directory and up to nine of its ancestors for a child folder
            // named RootFolderName.
            var rootDir = GetAssemblyDirectoryInfo(RootFolderName, maxWalkingUpFolders: 10);
            if (rootDir?.Exists ?? false)
            {
                // Takes the first subdirectory GetDirectories returns, so the file is looked for
                // only in that one folder: the found root folder, then that subfolder, then
                // Resources\lang.xlsx.
                var contentDir = rootDir.GetDirectories().FirstOrDefault(x => x.Exists);
                if (contentDir?.Exists ?? false)
                {
                    var path = Path.Combine(contentDir.FullName, LangResourcesFileName);
                    if (File.Exists(path))
                    {
                        Translator = new MultiLan.MultiLan(path);
                    }
                }
            }

            if (Translator == null)
            {
                // Fallback: the file is expected under RootFolderName\Resources\lang.xlsx, beside
                // the parent of the path held in this variable.
                var plugins = System.Environment.GetEnvironmentVariable("ADPLUGINS2023");
                if (!string.IsNullOrWhiteSpace(plugins))
                {
                    var packageDir = Directory.GetParent(plugins);
                    if (packageDir?.Exists ?? false)
                    {
                        var path = Path.Combine(packageDir.FullName, RootFolderName, LangResourcesFileName);
                        if (File.Exists(path))
                        {
                            Translator = new MultiLan.MultiLan(path);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private static DirectoryInfo GetAssemblyDirectoryInfo(string folderNameToFind, int maxWalkingUpFolders)
    {
        string assemblyFilePath = Assembly.GetExecutingAssembly()?.Location;

        var assemblyDirectoryPath = string.IsNullOrWhiteSpace(assemblyFilePath)
            ? null
            : Path.GetDirectoryName(assemblyFilePath);

        DirectoryInfo result;

        if (string.IsNullOrWhiteSpace(assemblyDirectoryPath))
        {
            result = null;
        }
        else
        {
            var assemblyDirectoryInfo = new DirectoryInfo(assemblyDirectoryPath);

            result = null;

            var maxDepth = 0;
            // The loop ends with null either at the filesystem root, where Parent is null, or
            // after maxWalkingUpFolders directories; with 10, the assembly directory and nine
            // ancestors are checked.
            while (assemblyDirectoryInfo != null)
            {
                if (maxDepth >= maxWalkingUpFolders)
                {
                    result = null;
                    break;
                }

                var rootDirPath = Path.Combine(assemblyDirectoryInfo.FullName, folderNameToFind);
                if (Directory.Exists(rootDirPath))
                {
                    result = new DirectoryInfo(rootDirPath);
                    break;
                }

                assemblyDirectoryInfo = assemblyDirectoryInfo.Parent;

                maxDepth++;
            }
        }

        return result;
    }

    public static string Translate(string name)
    {
        string result;

        try
        {
            // A non-null result is returned as is, even an empty string; only null falls through
            // to the resources.
            var multiLangResult = Translator?.Translate(name);
            if (multiLangResult != null)
            {
                result = multiLangResult;
                return result;
            }

            var translate = string.Empty;

            try
            {
                translate = Properties.StringResources.ResourceManager?.GetString(name);
            }
            catch
            {
                // ignored
            }

            // GetString gives null for an unknown name; null and whitespace both become an empty
            // string.
            result = string.IsNullOrWhiteSpace(translate)
                ? string.Empty
                : translate;
        }
        catch
        {
            result = string.Empty;
        }

        return result;
    }
}

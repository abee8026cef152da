/*
 * Supplies translated strings for the wall tool: LoadLocalization looks for a language file and,
 * if it finds one, keeps a MultiLan localizer in a static field, which Translate uses before
 * falling back to the assembly's lang resources. LoadLocalization must run first for the file to
 * be used; until then, or when no file is found, only the resources answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ArrangeWalls; // the wall tool's own localizer: 089_DisperseElementsNew holds another global LocalizationHelper

internal static class LocalizationHelper
{
    /// <summary>
    /// Stays null when no file is found or loading throws; Translate checks it on each call.
    /// </summary>
    public static MultiLan.MultiLan Localizer;
    private static string baseFolder = StringPool.Get2(-430928139);
    private static string langFile = StringPool.Get2(-430928130);

    /// <summary>
    /// First looks for a folder ending in "RENDAVIA" inside a named folder found up to 20 levels
    /// above the assembly. If that fails, it uses the parent folder of the path held in an
    /// environment variable. Errors leave Localizer null.
    /// </summary>
    public static void LoadLocalization()
    {
        try
        {
            var dllDir = GetSpecifiedFolder(StringPool.Get2(-430928234), 20);
            if (dllDir != null)
            {
                var path = dllDir?.GetDirectories().FirstOrDefault(d => d.Name.EndsWith("RENDAVIA"))?.FullName;
                if (path != null && Directory.Exists(path))
                {
                    var file = Path.Combine(path, langFile);
                    if (File.Exists(file))
                    {
                        Localizer = new MultiLan.MultiLan(file);
                    }
                }
            }

            if (Localizer is null)
            {
                var str = System.Environment.GetEnvironmentVariable(StringPool.Get2(-430928216));
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // The variable's parent folder is used, so baseFolder is looked for beside the
                    // path the variable names.
                    var pDir = Directory.GetParent(str);
                    if (pDir?.Exists == true)
                    {
                        var path = Path.Combine(pDir.FullName, baseFolder, langFile);
                        if (File.Exists(path))
                        {
                            Localizer = new MultiLan.MultiLan(path);
                        }
                    }
                }
            }
        }
        catch
        {
            // Any error in either route is swallowed, leaving Localizer as it was.
            ;
        }
    }

    /// <summary>
    /// The assembly's own folder counts as level 0, so with maxLevelsUp 20 that folder and 19
    /// ancestors are checked, stopping early at the drive root.
    /// </summary>
    private static DirectoryInfo GetSpecifiedFolder(string targetFolderName, int maxLevelsUp)
    {
        var currentDllPath = Assembly.GetExecutingAssembly()?.Location;
        // Location is empty for an assembly loaded from bytes, and then the search gives up.
        if (string.IsNullOrWhiteSpace(currentDllPath))
        {
            return default;
        }

        var currentDllDir = Path.GetDirectoryName(currentDllPath);
        if (string.IsNullOrWhiteSpace(currentDllDir))
        {
            return default;
        }

        var dir = new DirectoryInfo(currentDllDir);
        // 在当前和向上的每一层目录中查找
        int level = 0;
        while (dir != null && level < maxLevelsUp)
        {
            // 拼接目标文件夹路径
            string targetPath = Path.Combine(dir.FullName, targetFolderName);
            if (Directory.Exists(targetPath))
            {
                return new DirectoryInfo(targetPath);
            }
            dir = dir.Parent; // 向上一层
            level++;
        }

        return default;
    }

    public static string Translate(string key)
    {
        string temp;
        try
        {
            if (Localizer != null)
            {
                // A loaded localizer answers alone; its result is returned without falling back to
                // the resources.
                return Localizer.Translate(key);
            }

            temp = string.Empty;
            try
            {
                temp = global::ArrangeWalls.Properties.lang.ResourceManager?.GetString(key);
            }
            catch { }

            // A missing key or a resource error gives string.Empty rather than null.
            return string.IsNullOrWhiteSpace(temp) ? string.Empty : temp;
        }
        catch
        {
        }

        return string.Empty;
    }
}

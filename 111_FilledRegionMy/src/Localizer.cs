/*
 * Loads a lang.xml translation file into a shared MultiLan instance and resolves text keys through
 * it. Initialize first walks upward from the assembly folder looking for a Lang directory. If that
 * yields no file, it falls back to a folder beside the path held in an environment variable. All
 * errors are swallowed, which leaves Translator null. Translate uses Translator when it is loaded
 * and otherwise the compiled LocalizedStrings resources, so Initialize must run before the first
 * Translate for the file to take effect.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FilledRegionMy.Common;
using FilledRegionMy.Properties;

/// <summary>
/// 语言工具
/// </summary>
internal static class Localizer
{
    /// <summary>
    /// 语言文件夹
    /// </summary>
    public static MultiLan.MultiLan Translator;

    /// <summary>
    /// 语言目录名称
    /// </summary>
    private static string _langDirName = "FilledRegionMy_2023";

    /// <summary>
    /// 声明目录名称
    /// </summary>
    private static string _langFileName = "lang.xml";

    /// <summary>
    /// 语言根目录名称
    /// </summary>
    private static string _langRootDirName = "Lang";

    /// <summary>
    /// 加载Lang文件
    /// </summary>
    public static void Initialize()
    {
        try
        {
            //程序文件路径
            DirectoryInfo dirInfo = GetDirectoryInfoUp(_langRootDirName, 10);
            //如果程序路径存在
            if (dirInfo?.Exists is true)
            {
                //语言目录
                DirectoryInfo dirInfoLang = dirInfo.GetDirectories().FirstOrDefault(x => x.Name.Contains(_langDirName));
                //如果语言目录存在
                if (dirInfoLang?.Exists is true)
                {
                    // The subfolder is matched with Contains, not equality. Any subfolder whose
                    // name includes FilledRegionMy_2023 qualifies, and the first one returned
                    // wins.
                    string langPath = Path.Combine(dirInfoLang.FullName, _langFileName);
                    if (File.Exists(langPath))
                    {
                        Translator = new MultiLan.MultiLan(langPath);
                    }
                }
            }

            //如果语言不存在
            if (Translator == null)
            {
                // This fallback runs only when the upward search produced no Translator. The
                // variable named by CommonUtils.OldEnvPath is read as a path.
                string oldPath = System.Environment.GetEnvironmentVariable(CommonUtils.OldEnvPath);
                if (!string.IsNullOrWhiteSpace(oldPath))
                {
                    // For example, if the variable holds X\Y\Z, the file sought is
                    // X\Y\FilledRegionMy_2023\lang.xml.
                    DirectoryInfo dirInfoU = Directory.GetParent(oldPath);
                    //如果zh目录存在
                    if (dirInfoU?.Exists is true)
                    {
                        //语言文件路径
                        string langPath = Path.Combine(dirInfoU.FullName, _langDirName, _langFileName);
                        //如果存在
                        if (File.Exists(langPath))
                        {
                            Translator = new MultiLan.MultiLan(langPath);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            //ignore
        }
    }

    /// <summary>
    /// 获取目录信息
    /// </summary>
    /// <param name="directoryName">目录名称</param>
    /// <param name="upCount">相对位置</param>
    /// <returns></returns>
    private static DirectoryInfo GetDirectoryInfoUp(string directoryName, int upCount)
    {
        string assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
        if (string.IsNullOrWhiteSpace(assemblyLocation))
        {
            return null;
        }

        string directoryPath = Path.GetDirectoryName(assemblyLocation);
        if (string.IsNullOrWhiteSpace(directoryPath))
        {
            return null;
        }

        DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
        // Probes the start directory itself and then its ancestors, upCount directories in all.
        // With 10 it checks the assembly folder and up to nine parents, stopping early at the
        // root, where Parent is null.
        for (int i = 0; i < upCount; i++)
        {
            if (directoryInfo == null)
            {
                break;
            }

            string combinePath = Path.Combine(directoryInfo.FullName, directoryName);
            if (Directory.Exists(combinePath))
            {
                // The first match is returned, so the Lang folder nearest the assembly wins over
                // ones higher up.
                return new DirectoryInfo(combinePath);
            }

            //获取上级目录信息
            directoryInfo = directoryInfo.Parent;
        }

        return null;
    }

    /// <summary>
    /// 获取语言
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string Translate(string key)
    {
        string translate;
        try
        {
            //如果langFile不是空的
            if (Translator != null)
            {
                // A loaded file's answer is returned as is, with no resource fallback for keys the
                // file lacks.
                translate = Translator.Translate(key);
                return translate;
            }

            string value = string.Empty;
            try
            {
                // A failing resource lookup is ignored and leaves value empty.
                value = LocalizedStrings.ResourceManager?.GetString(key);
            }
            catch
            {
                //ignore
            }
                
            // On the resource path, a missing or blank value becomes an empty string, so callers
            // on this path never get null.
            translate = string.IsNullOrWhiteSpace(value) ? string.Empty : value;

        }
        catch
        {
            translate = string.Empty;
        }
        return translate;
    }
}

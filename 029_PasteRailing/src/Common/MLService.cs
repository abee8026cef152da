/*
 * Sets up a shared MultiLan translator from a Run.json file and routes text lookups through it.
 * Init first looks for a Resources folder at or above the executing assembly's folder and for
 * Run.json in its Language subfolder. If that fails, it tries Language\Run.json under the parent
 * of the USERPROFILE directory. Translate uses ML when Init produced one and otherwise reads the
 * compiled lang resources, so calling Translate before Init gives resource-file strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace PasteRailing.Common
{
    internal static class MLService
    {
        /// <summary>
        /// Stays null until Init finds a Run.json, and Translate treats null as the signal to use
        /// the resource fallback.
        /// </summary>
        public static MultiLan ML;
        static string _langFolderName = "Language";
        static string _jsonFile = "Run.json";
        static string _resourcesFolderName = "Resources";

        public static void Init()
        {
            string jsonPath = string.Empty;
            bool langFolderExist = false;
            string myDesktop = Environment.GetEnvironmentVariable("USERPROFILE");
            bool ifappdataExist = (string.IsNullOrWhiteSpace(myDesktop)) ? false : true;
            string langFolderPath = string.Empty;
            bool jsonExits = false;
            DirectoryInfo dir = FindFolderAbove(_resourcesFolderName);
            if (dir != null && dir.Exists)
            {
                // The name comparison is case-insensitive through ToLower, so "language" also
                // matches, and FirstOrDefault takes the first match.
                DirectoryInfo langFolder = dir.GetDirectories().FirstOrDefault(x => x.Name.ToLower().Equals(_langFolderName.ToLower()));
                if (langFolder != null && langFolder.Exists)
                {
                    jsonPath = Path.Combine(langFolder.FullName, _jsonFile);
                    // Despite its name, this flag records whether Run.json itself exists, not the
                    // folder.
                    langFolderExist = File.Exists(jsonPath);
                    if (langFolderExist)
                    {
                        ML = new MultiLan(jsonPath);
                    }
                }
            }
            // The profile-based fallback runs only when the Resources route did not produce a
            // translator.
            if (ML == null)
            {
                if (ifappdataExist)
                {
                    // With USERPROFILE set to C:\Users\name, the parent is C:\Users, so the file
                    // sought is C:\Users\Language\Run.json.
                    DirectoryInfo appdataDir = Directory.GetParent(myDesktop);
                    if (appdataDir != null && appdataDir.Exists)
                    {
                        langFolderPath = Path.Combine(appdataDir.FullName, _langFolderName, _jsonFile);
                        jsonExits = File.Exists(langFolderPath);
                        if (jsonExits)
                        {
                            ML = new MultiLan(langFolderPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 从当前执行程序集位置向上搜索，直到找到满足条件的文件夹。
        /// </summary>
        /// <param name="targetFolderName">目标文件夹名（字符串，如 "target_folder"）</param>
        /// <param name="maxDepth">最大向上搜索层数（默认 10 层）</param>
        /// <returns>符合条件的文件夹路径，未找到返回 null</returns>
        private static DirectoryInfo FindFolderAbove(
            string targetFolderName, int maxDepth = 10)
        {
            // 获取当前执行程序集的位置（可能是 .dll/.exe 文件）
            string asmLocation = Assembly.GetExecutingAssembly()?.Location;
            if (string.IsNullOrWhiteSpace(asmLocation))
                return null;

            // 获取程序集所在的目录
            string currentDir = Path.GetDirectoryName(asmLocation);
            if (string.IsNullOrWhiteSpace(currentDir))
                return null;

            // 从当前目录开始向上遍历
            var dir = new DirectoryInfo(currentDir);
            int depth = 0;
            // Depth 0 is the assembly's own folder, so the default maxDepth of 10 checks that
            // folder and up to nine ancestors, and the loop stops early at the root, where Parent
            // is null.
            while (dir != null && depth < maxDepth)
            {
                // 检查当前目录下的目标文件夹是否存在
                string folderPath = Path.Combine(dir.FullName, targetFolderName);
                // Returns the nearest match, so a Resources folder closer to the assembly wins
                // over one higher up.
                if (Directory.Exists(folderPath))
                {
                    return new DirectoryInfo(folderPath);
                }

                dir = dir.Parent;
                depth++;
            }
            return null;
        }
        public static string Translate(string variableName)
        {
            string info = string.Empty;
            try
            {
                if (ML != null)
                {
                    // Any exception thrown by ML.Translate is caught by the outer catch, which
                    // returns an empty string.
                    return ML.Translate(variableName);
                }
                else
                {
                    info = string.Empty;
                    try
                    {
                        // This lookup has its own try, so a failing resource lookup leaves info
                        // empty, and a null or whitespace-only result is returned as an empty
                        // string.
                        info = PasteRailing.Properties.lang.ResourceManager?.GetString(variableName);
                    }
                    catch { }

                    return (string.IsNullOrWhiteSpace(info)) ? string.Empty : info;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

    }
}

/*
 * Resolves MultiLangKey values to display text through one process-wide MultiLan instance. Init
 * must run first: it looks for an ancestor folder named Environment above the executing assembly
 * and builds the translator from its Lang subfolder plus a fixed file name. Until Init runs, or
 * when a translation comes back blank, GetValue falls back to a small built-in dictionary.
 */
namespace TestExtractingScetchLines.Common.MultilangManagerNS
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    using TestExtractingScetchLines.Common.AdditionalCommands;

    static class MultiLangManager
    {
        /// <summary>
        /// Null until Init runs; GetValue uses the null-conditional call so lookups still work
        /// before then.
        /// </summary>
        private static MultiLan _multiLang;

        private const string FileName = nameof(TestExtractingScetchLines);
        private const string EnvironmentDirectoryName = "Environment";
        private const string LangDirectoryName = "Lang";

        public static void Init()
        {
            _multiLang = new MultiLan(Path.Combine(GetLangFolderPath(), FileName));
        }

        private static string GetLangFolderPath()
        {
            string dirName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Starts with the assembly's own folder and climbs at most 8 levels; e.g. for
            // .../Environment/bin/Debug it checks Debug, then bin, then Environment, and returns
            // .../Environment/Lang.
            for (int i = 0; i < 8; i++)
            {
                string currentFolderName = Path.GetFileName(dirName);

                if (string.IsNullOrWhiteSpace(currentFolderName))
                {
                    // A root path has no file name, so reaching the root ends the search with an
                    // empty string, and Init then combines only the file name.
                    return string.Empty;
                }

                if (!currentFolderName.Equals(EnvironmentDirectoryName))
                {
                    dirName = Directory.GetParent(dirName)?.FullName;

                    if (string.IsNullOrWhiteSpace(dirName))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return Path.Combine(dirName, LangDirectoryName);
                }
            }

            return string.Empty;
        }

        public static string GetValue(MultiLangKey multiLangKey)
        {
            // The enum member's name is the lookup key; a null, empty or whitespace result falls
            // through to the defaults.
            string res = _multiLang?.Translate(multiLangKey.ToString());

            if (!string.IsNullOrWhiteSpace(res))
            {
                return res;
            }

            return GetDefaultValue(multiLangKey);
        }

        private static string GetDefaultValue(MultiLangKey multiLangKey)
        {
            // Keys missing from the dictionary give an empty string, not null.
            if (!_defaultDict.ContainsKey(multiLangKey))
            {
                return string.Empty;
            }

            return _defaultDict[multiLangKey];
        }

        private static Dictionary<MultiLangKey, string> _defaultDict = new Dictionary<MultiLangKey, string>()
        {
            { MultiLangKey.BT_OK, "OK" },
            { MultiLangKey.BT_CANCEL, "Cancel" },
            { MultiLangKey.Set_Offset, "Cancel" },
        };
    }
}

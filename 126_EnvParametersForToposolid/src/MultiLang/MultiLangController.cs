using EnvParametersForToposolid.Settings;
using System.IO;

namespace EnvParametersForToposolid.MultiLang
{
    using MultiLan = MultiLangDll.Localization; // inside the namespace: the global namespace MultiLan (the maker's other translator) is in the build too

    /// <summary>
    /// Методы по работе с мульти-языковой поддержкой
    /// </summary>
    internal static class MultiLangController
    {
        /// <summary>
        /// Created lazily on the first lookup while the translation file exists, then reused; the
        /// file is not read again even if it changes.
        /// </summary>
        private static MultiLan multilanDll;
        internal static string GetStringValueByVariableName(string varName)
        {
            var result = string.Empty;
            // The file is checked on every call, so removing it switches later lookups back to the
            // built-in resources.
            bool isMultiLanExist = File.Exists(ApplicationSettings.MultiLangJsonFile);
            if (isMultiLanExist)
            {
                if (multilanDll == null)
                {
                    multilanDll = new MultiLan(ApplicationSettings.MultiLangJsonFile);
                }
                result = multilanDll.Translate(varName);
            }
            else
            {
                // ResourceManager.GetString returns null for an unknown name, so callers may get
                // null here rather than an empty string.
                result = EnvParametersForToposolid.Properties.MultiLangResources.ResourceManager.GetString(varName);
            }
            return result;
        }
    }
}

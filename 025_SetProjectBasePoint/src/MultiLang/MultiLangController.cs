using System.IO;
using SetProjectBasePoint.Handlers;

namespace SetProjectBasePoint.MultiLang
{
    /// <summary>
    /// Translates a string name through the language file that App.OnStartup located
    /// (ApplicationSettings.LangJsonFile); without that file the embedded resources answer.
    /// </summary>
    internal static class MultiLangController
    {
        private static global::MultiLan.MultiLan multilanDll;

        internal static string GetStringValueByVariableName(string varName)
        {
            string langJsonFile = ApplicationSettings.LangJsonFile;
            if (langJsonFile != null && File.Exists(langJsonFile))
            {
                if (multilanDll == null)
                {
                    multilanDll = new global::MultiLan.MultiLan(langJsonFile);
                }
                return multilanDll.Translate(varName);
            }
            return global::SetProjectBasePoint.Properties.MultiLangResources.ResourceManager.GetString(varName);
        }
    }
}

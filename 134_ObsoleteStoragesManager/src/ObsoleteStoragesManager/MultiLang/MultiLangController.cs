/*
 * Builds the path of a JSON translation file named after the running assembly and looks up UI
 * strings by key. It reads them from that file when it exists and otherwise from the embedded
 * MultiLangResources table. InitializeMultiLang sets the shared path that
 * GetStringValueByVariableName reads.
 */
using System.IO;
using System.Reflection;
using MultiLan;

namespace ObsoleteStoragesManager.MultiLang
{
    internal static class MultiLangController
    {
        private static string langJsonFile;
        private static global::MultiLan.MultiLan multilanDll;

        internal static void InitializeMultiLang()
        {
            string jsonFileFolderName = "";
            string jsonFileNameWithoutExtension;
            var executingLocation = Assembly.GetExecutingAssembly().Location;
            // This is the number of parent folders to climb before adding Json; at 0 the loop does
            // nothing, so dir\Foo.dll maps to dir\Json\FooLang.json.
            int folowingNestingFolderSubstringCountInsideJsonFile = 0;
            //Get language json file path depending on Dll name
            jsonFileNameWithoutExtension =
                Path.GetFileNameWithoutExtension(executingLocation);
            jsonFileFolderName = Path.GetDirectoryName(executingLocation);
            for (var i = 0;
                 i < folowingNestingFolderSubstringCountInsideJsonFile;
                 i++)
            {
                var parentDirectory =
                    Directory.GetParent(jsonFileFolderName);
                jsonFileFolderName = parentDirectory == null
                    ? null
                    : parentDirectory.FullName;
            }
            jsonFileFolderName = Path.Combine(jsonFileFolderName, "Json");
            langJsonFile = Path.Combine(jsonFileFolderName,
                jsonFileNameWithoutExtension + "Lang.json");
        }

        internal static string GetStringValueByVariableName(string varName)
        {
            var translationResult = string.Empty;
            // Before InitializeMultiLang runs, the path is null, File.Exists returns false, and
            // the lookup falls back to embedded resources.
            if (File.Exists(langJsonFile))
            {
                // The translator is created once from the first existing path and reused for every
                // later call.
                if (multilanDll == null)
                {
                    multilanDll = new global::MultiLan.MultiLan(langJsonFile);
                }
                translationResult = multilanDll.Translate(varName);
            }
            else
            {
                translationResult =
                    global::ObsoleteStoragesManager.Properties.MultiLangResources.ResourceManager.GetString(varName);
            }
            return translationResult;
        }
    }
}

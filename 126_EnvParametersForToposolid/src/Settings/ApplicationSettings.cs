/*
 * Builds the path of a JSON file named after the running assembly, in a MultiLanguage folder six
 * directory levels above the assembly's own folder. InitializeMultilangFilePath must run before
 * MultiLangJsonFile is read, or the property stays null.
 */
using EnvParametersForToposolid.Entities;
using System.IO;
using System.Reflection;

namespace EnvParametersForToposolid.Settings
{
    internal static class ApplicationSettings
    {
        private static string multiLangJsonFile;
        public static string MultiLangJsonFile
        {
            get { return multiLangJsonFile; }
            set { multiLangJsonFile = value; }
        }

        public static void InitializeMultilangFilePath()
        {
            string directoryPath = Assembly.GetExecutingAssembly().Location;

            string startingDir = Path.GetDirectoryName(directoryPath);
            int degree = 6;  //6 levels up from current directory
            // Example: starting from C:\a\b\c\d\e\f\g\bin, six steps up reach C:\a\b.
            for (int i = 0; i < degree; i++)
            {
                startingDir = Directory.GetParent(startingDir)?.FullName;
            }

            startingDir = Path.Combine(startingDir, "MultiLanguage");
            string assemblyName = Path.GetFileNameWithoutExtension(directoryPath);
            multiLangJsonFile = Path.Combine(startingDir, assemblyName + ".json");
        }
    }
}

using System.IO;
using System.Reflection;

namespace prjUE
{
    /// <summary>
    /// Class to manage PlugIn applications settings.
    /// </summary>
    public sealed class ApplicationSettings
    {
        /// <summary>
        /// Written only by InitializeMultilangFilePath; until it runs, LangJsonFile stays null and
        /// lookups use the built-in resources.
        /// </summary>
        private static string langJson;
        private static string libFileName;

        /// <summary>
        /// Path where the language JSON file is located.
        /// </summary>
        public static string LangJsonFile { get => langJson; set => langJson = value; }


        /// <summary>
        /// File name of the running plugin without extension.
        /// </summary>
        public static string LibraryFileName { get => libFileName; set => libFileName = value; }

        /// <summary>
        /// Inicializa las rutas del fichero de idioma del plugin.
        /// </summary>
        public static void InitializeMultilangFilePath()
        {
            // The file containing the class being executed.
            var codeBase = Assembly.GetExecutingAssembly().Location;

            // Path to where is located the library file.
            var assemblyPath = Path.GetDirectoryName(codeBase);

            // This for through 1 times to get the parent folder where the language folder is located.
            for (int i = 0; i < 1; i++)
            {
                if (assemblyPath != null)
                {
                    // Moves one folder up from the assembly folder, so the Lang folder sits beside
                    // the add-in's own folder, not inside it.
                    assemblyPath = Directory.GetParent(assemblyPath)?.FullName;
                }
            }

            // If no parent folder exists, assemblyPath is null here and Path.Combine throws.
            var langPath = Path.Combine(assemblyPath, "Lang");

            LibraryFileName = Path.GetFileNameWithoutExtension(codeBase);
            // Example: add-in at C:\Addins\prjUE\bin\prjUE.dll gives
            // C:\Addins\prjUE\Lang\prjUE.json.
            LangJsonFile = Path.Combine(langPath, string.Format("{0}.json", LibraryFileName));
        }
    }
}

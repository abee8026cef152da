using System.IO;
using System.Reflection;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Where the generator's files are: its language file beside the add-in (the loader's Lang folder,
    /// as the other tools keep theirs).
    /// </summary>
    public static class AppPaths
    {
        public static string LanguageFilePath { get; private set; }

        /// <summary>
        /// Finds the language file "&lt;assembly&gt;_Translations.json" in the Lang folder two folders
        /// above the add-in.
        /// </summary>
        public static void ResolveLanguageFilePath()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;
            var path = Path.GetDirectoryName(assemblyLocation);
            for (var i = 0; i < 2 && path != null; i++)
                path = Directory.GetParent(path)?.FullName;
            LanguageFilePath = Path.Combine(path ?? string.Empty, "Lang",
                Path.GetFileNameWithoutExtension(assemblyLocation).Split('_')[0] + "_Translations.json");
        }
    }
}

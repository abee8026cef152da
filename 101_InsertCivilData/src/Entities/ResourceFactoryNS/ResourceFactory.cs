using System.IO;
using System.Reflection;
using System.Globalization;
using InsertCivilData.IoC;

namespace InsertCivilData.Entities.ResourceFactoryNS
{
    /// <summary>
    /// Factory is used to get the path to the embedded Revit template file.
    /// </summary>
    internal class ResourceFactory : IResourceFactory
    {
        private const string MainTemplateFileName = "Metric Mass";
        private const string KeyboardShortcutsFileName = "KeyboardShortcuts.xml";
        public ResourceFactory()
        {
        }
        /// <summary>
        /// Saves an embedded Revit mass template file and returns its path.
        /// </summary>
        public string GetPathForMassTemplate(string version)
        {
            // Versions above 2026 fall back to the 2026 template, so "2027" resolves to "Metric
            // Mass2026.rft".
            var finVersion = GetFinVersion(version);
            var sourceFileName = MainTemplateFileName + finVersion;
            var targetLocation = GetTargetLocation();
            // The file is rewritten on every call, replacing any earlier copy in the temp folder.
            return SaveEmbeddedResource(sourceFileName  + ".rft", sourceFileName + ".rft", targetLocation);
        }
        /// <summary>
        /// Non-numeric input is returned unchanged and becomes part of the resource name.
        /// </summary>
        private string GetFinVersion(string version)
        {
            if (!int.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out int currentVersion))
                return version;
            if (currentVersion <= 2026)
                return version;
            return "2026";
        }
        /// <summary>
        /// Create a file in the chosen directory with the content copied from an embedded resource.
        /// The file name can be different from the name of the embedded resource.
        /// </summary>
        private static string SaveEmbeddedResource(string sourceFileName, string targetFileName, string directory)
        {
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            // An existing file with the same name is overwritten by File.Create.
            string fullName = Path.Combine(directory, targetFileName);
            using (Stream stream = GetEmbeddedResource(sourceFileName))
            {
                // The whole resource is buffered in memory, sized from the stream length.
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                using (FileStream writer = File.Create(fullName))
                {
                    writer.Write(buffer, 0, buffer.Length);
                }
            }
            return fullName;
        }
        /// <summary>
        /// Gets an embedded resource stream.
        /// </summary>
        private static Stream GetEmbeddedResource(string fileName)
        {
            // Resource names take the form "InsertCivilData.Resources." plus the file name, so the
            // embedded file must sit under that namespace.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("InsertCivilData.Resources." + fileName);
        }
        /// <summary>
        /// Copies the embedded shortcut file into the given directory, creating the directory when
        /// it is absent.
        /// </summary>
        public void CopyDefaultShortCutFile(string directoryPath)
        {
            SaveEmbeddedResource(KeyboardShortcutsFileName, KeyboardShortcutsFileName, directoryPath);
        }
        /// <summary>
        /// Gets a path to the mass template file.
        /// </summary>
        private static string GetTargetLocation()
        {
            // Templates go to a "RevitTemplates" subfolder of the user's temp path.
            return Path.Combine(Path.GetTempPath(), "RevitTemplates");
        }
    }
}

/*
 * Copies files embedded in the executing assembly to disk and returns where they were written. The
 * mass template name is built from a fixed prefix, a version capped at 2026 and a suffix from
 * Names, and it is written to a folder under the temp directory. The shortcut file is written to a
 * folder the caller supplies. Both go through SaveEmbeddedResource, which creates the folder if it
 * is missing and replaces any existing file at the target path.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using InsertCivilData.Properties;

namespace InsertCivilData.Entities.ResourceFactoryNS
{
    internal class ResourceFactory : IResourceFactory
    {
        private const string MainTemplateFileName = "Metric Mass";
        private const string KeyboardShortcutsFileName = "KeyboardShortcuts.xml";

        public ResourceFactory()
        {
        }

        public string GetPathForMassTemplate(string version)
        {
            string finVersion = GetFinVersion(version);
            string templateName = MainTemplateFileName + finVersion;
            return SaveEmbeddedResource(templateName + Names.txt_rfa, templateName + Names.txt_rfa, GetTargetLocation());
        }

        /// <summary>
        /// A version string that parses to a number above 2026 is replaced by "2026", so "2027"
        /// selects the 2026 template. "2024", or a string that does not parse such as "abc", is
        /// returned exactly as given.
        /// </summary>
        private string GetFinVersion(string version)
        {
            if (!int.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out var intVersion))
                return version;
            if (intVersion <= 2026)
                return version;
            return 2026.ToString();
        }

        private static string SaveEmbeddedResource(string sourceFileName, string targetFileName, string directory)
        {
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
            string targetPath = Path.Combine(directory, targetFileName);
            // The manifest resource name is the Names prefix followed by the file name, so the
            // embedded file must sit under that prefix or no stream is found.
            using (Stream sourceStream = GetEmbeddedResource(sourceFileName))
            {
                byte[] fileBytes = new byte[sourceStream.Length];
                sourceStream.Read(fileBytes, 0, fileBytes.Length);

                // File.Create truncates an existing file, so every call rewrites the target with
                // the embedded bytes.
                using (FileStream fileStream = File.Create(targetPath))
                {
                    fileStream.Write(fileBytes, 0, fileBytes.Length);
                    return targetPath;
                }
            }
        }

        private static Stream GetEmbeddedResource(string fileName)
        {
            return Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(Names.txt_ResourceFactoryNS_Microstation_ + fileName);
        }

        public void CopyDefaultShortCutFile(string directoryPath)
        {
            SaveEmbeddedResource(KeyboardShortcutsFileName, KeyboardShortcutsFileName, directoryPath);
        }

        /// <summary>
        /// The same fixed subfolder is used on every call, so successive template copies land side
        /// by side there.
        /// </summary>
        private static string GetTargetLocation()
        {
            return Path.Combine(Path.GetTempPath(), Names.txt_JOperator);
        }
    }
}

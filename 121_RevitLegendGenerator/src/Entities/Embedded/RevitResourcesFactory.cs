/*
 * Extracts files embedded in the add-in assembly to a fixed folder under the user's temp path and
 * returns their paths, so Revit can open them as ordinary documents. Both public methods go
 * through ReadFile, which copies the whole resource stream into a new file.
 */
using System.IO;
using System.Reflection;

namespace RevitLegendGenerator.Entities.Embedded
{
    public class RevitResourcesFactory : IRevitResourcesFactory
    {
        #region Implementation of IRevitResourcesFactory

        public string GetSourceLegendFamily(string targetFamilyName)
        {
            // Family resources are looked up under the "Families" resource folder, and the file on
            // disk takes the family name.
            return ReadFile("Families." + targetFamilyName + ".rfa", targetFamilyName + ".rfa");
        }

        public string GetSourceLegendProject()
        {
            return ReadFile("SourceLegend.rvt", "SourceLegend.rvt");
        }
        #endregion

        /// <summary>
        /// File.Create overwrites any earlier copy, so each call refreshes the file on disk.
        /// </summary>
        private static string ReadFile(string resourceName, string file)
        {
            var tempDirectory = GetTempDirectory();
            if (!Directory.Exists(tempDirectory))
                Directory.CreateDirectory(tempDirectory);
            var fileName = Path.Combine(tempDirectory, file);
            using (var buffer = GetEmbeddedResourceStream(resourceName))
            {
                var bytes = new byte[buffer.Length];
                buffer.Read(bytes, 0, bytes.Length);
                using (var fileStream = File.Create(fileName))
                    fileStream.Write(bytes, 0, bytes.Length);
            }
            return fileName;
        }
        private static Stream GetEmbeddedResourceStream(string resourceName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // A manifest name is the assembly name, then Resources, then the relative name: for an
            // assembly named A and family F this is A.Resources.Families.F.rfa.
            return assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources." + resourceName);
        }

        private static string GetTempDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "RevitLegendGenerator");
        }
    }
}

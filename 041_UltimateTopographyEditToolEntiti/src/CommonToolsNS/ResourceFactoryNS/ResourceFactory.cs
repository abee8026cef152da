/*
 * Copies resources embedded in the executing assembly into a folder under the user's temp
 * directory and returns the paths of the copied files. Image resources are found by matching the
 * end of the manifest name, and the line-insert family is named from a version string. An
 * already-existing target file is reused as is.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS
{
    /// <inheritdoc />
    internal class ResourceFactory : IResourceFactory
    {
        private const string MainLineFamilyName = "LineMeasure";

        #region IResourceFactory Members

        /// <summary>
        /// Stays null until GetPathForLineInsertFamily sets it, then holds the name from the latest
        /// call.
        /// </summary>
        public string LineFamilyName { get; private set; }
        
        public string GetPathForTemporaryGraphicImage(TemporaryGraphicImageType temporaryGraphicImageType)
        {
            var path = GetTemporaryGraphicImageResourcePath(temporaryGraphicImageType);
            return  path == null 
                ? null 
                : SaveEmbeddedResource(path, temporaryGraphicImageType.GetFileName());
        }

        /// <summary>
        /// Returns null when no manifest resource name ends with the type's file name, which makes
        /// GetPathForTemporaryGraphicImage return null too.
        /// </summary>
        private string GetTemporaryGraphicImageResourcePath(TemporaryGraphicImageType temporaryGraphicImageType)
        {
            var fileName = temporaryGraphicImageType.GetFileName();
            var fullPath = Assembly.GetExecutingAssembly()
                .GetManifestResourceNames()
                .FirstOrDefault(x => x.EndsWith(fileName));

            if (fullPath == null)
            {
                return null;
            }

            var splittedText = fullPath
                .Split('.')
                .ToList();

            // The second dot-separated segment is dropped, so a name such as "X.Y.Z.png" becomes
            // "X.Z.png". SaveEmbeddedResource later opens it with the "IconsForAddin." prefix
            // added.
            splittedText.RemoveAt(1);

            return string.Join(".", splittedText);
        }

        public string GetPathForLineInsertFamily(string version)
        {
            version = GetFinVersion(version);
            LineFamilyName = MainLineFamilyName + version;
            // The same file name is used for both the resource lookup and the copied file. For
            // version "22" this is "LineMeasure22" plus the Rfa extension.
            return SaveEmbeddedResource(LineFamilyName + FilesExtensions.Rfa, LineFamilyName + FilesExtensions.Rfa);
        }

        private string GetFinVersion(string version)
        {
            if (!int.TryParse(version, NumberStyles.Number, CultureInfo.InvariantCulture, out int versionInt))
            {
                return version;
            }

            // For example, "22" stays "22", while "23" or "2024" become FinalRevitVersion. Text
            // that does not parse, such as "abc", is returned unchanged.
            return versionInt < 23
                ? version
                : FilesExtensions.FinalRevitVersion;
        }

        #endregion

        #region Methods

        private static string SaveEmbeddedResource(string sourceFileName, string targetFileName)
        {
            var targetDirectory = GetTargetLocation();

            if (!Directory.Exists(targetDirectory)) // Explicitly create our own subdirectory. We can't just drop stuff into Revit's \Temp directory.
            {
                Directory.CreateDirectory(targetDirectory);
            }

            var destinationFileName = Path.Combine(targetDirectory, targetFileName);

            // An existing file is returned without being rewritten, so every call after the first
            // reuses the first copy.
            if (!File.Exists(destinationFileName))
            {
                using (var embeddedResource = GetEmbeddedResource(sourceFileName))
                {
                    // The buffer is sized from the stream length, so the whole resource is read
                    // into memory before it is written out.
                    var buffer = new byte[embeddedResource.Length];
                    embeddedResource.Read(buffer, 0, buffer.Length);
                    using (var fileStream = File.Create(destinationFileName))
                    {
                        fileStream.Write(buffer, 0, buffer.Length);
                    }
                }

                return destinationFileName;
            }

            return destinationFileName;
        }

        private static Stream GetEmbeddedResource(string fileName) =>
            Assembly.GetExecutingAssembly().
                GetManifestResourceStream($"IconsForAddin.{fileName}");

        /// <summary>
        /// All copied resources share this single subfolder of Path.GetTempPath.
        /// </summary>
        private static string GetTargetLocation() =>
            Path.Combine(Path.GetTempPath(),
                FilesExtensions.ResourcesDirName);

        #endregion
    }
}

/*
 * Extracts files embedded in the executing assembly into a plugin folder under the user's temp
 * directory and returns their paths, both for temporary graphic images and for a version-specific
 * line family file. Each extraction goes through SaveEmbeddedResource, which returns an existing
 * file of the same name instead of rewriting it. GetPathForLineInsertFamily also sets
 * LineFamilyName, so that property is only filled once it has been called.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS
{
    internal class ResourceFactory : IResourceFactory
    {
        private const string MainLineFamilyName = "LineMeasure";

        public string LineFamilyName { get; private set; }

        public string GetPathForTemporaryGraphicImage(TemporaryGraphicImageType temporaryGraphicImageType)
        {
            var resourcePath = GetTemporaryGraphicImageResourcePath(temporaryGraphicImageType);
            if (resourcePath == null)
            {
                return null;
            }

            return SaveEmbeddedResource(resourcePath, temporaryGraphicImageType.GetFileName());
        }

        private string GetTemporaryGraphicImageResourcePath(TemporaryGraphicImageType temporaryGraphicImageType)
        {
            string fileName = temporaryGraphicImageType.GetFileName();
            string fullName = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(fileName));
            if (fullName == null)
            {
                return null;
            }

            // The manifest name is split on CommonConstants.Dot, its first segment is dropped and
            // the rest are joined with CommonConstants.Underscore. For example, segments [Root,
            // Images, pic, png] become Images, pic and png joined by Underscore.
            // SaveEmbeddedResource later prepends ResourcePrefix to this result.
            var parts = fullName.Split(CommonConstants.Dot).ToList();
            parts.RemoveAt(0);
            return string.Join(CommonConstants.Underscore, parts);
        }

        public string GetPathForLineInsertFamily(string version)
        {
            var finVersion = GetFinVersion(version);
            LineFamilyName = MainLineFamilyName + CommonConstants.Underscore + finVersion;
            return SaveEmbeddedResource(LineFamilyName + CommonConstants.FamilyExtention, LineFamilyName + CommonConstants.FamilyExtention);
        }

        private string GetFinVersion(string version)
        {
            if (int.TryParse(version, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intVersion))
            {
                // Any numeric version above 2022 maps to the shared Version2024 family, so "2025"
                // gives Version2024. "2022", or text that is not an integer, is used as given.
                if (intVersion > 2022)
                {
                    return CommonConstants.Version2024;
                }
                else
                {
                    return version;
                }
            }
            else
            {
                return version;
            }
        }

        private static string SaveEmbeddedResource(string sourceFileName, string targetFileName)
        {
            var targetLocation = GetTargetLocation();
            if (!Directory.Exists(targetLocation))
            {
                Directory.CreateDirectory(targetLocation);
            }

            var resultFilePath = Path.Combine(targetLocation, targetFileName);
            // An existing file is returned untouched, so a changed embedded resource is not
            // extracted again while an older copy remains in the temp folder.
            if (File.Exists(resultFilePath))
            {
                return resultFilePath;
            }

            using Stream stream = GetEmbeddedResource(sourceFileName);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            using FileStream file = File.Create(resultFilePath);
            file.Write(buffer, 0, buffer.Length);
            return resultFilePath;
        }

        private static Stream GetEmbeddedResource(string fileName)
        {
            // The lookup name is ResourcePrefix followed by the given name.
            // GetManifestResourceStream returns null when no resource matches that name.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(CommonConstants.ResourcePrefix + fileName);
        }

        private static string GetTargetLocation()
        {
            return Path.Combine(Path.GetTempPath(), CommonConstants.PluginName);
        }
    }
}

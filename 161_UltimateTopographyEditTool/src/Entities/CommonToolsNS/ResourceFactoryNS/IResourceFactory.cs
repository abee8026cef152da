/*
 * Resolves resources: a line insert family path per version string, the line family name, and a
 * temporary graphic image path per image type.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ResourceFactoryNS
{
    internal interface IResourceFactory
    {
        string GetPathForLineInsertFamily(string version);

        string LineFamilyName { get; }

        string GetPathForTemporaryGraphicImage(TemporaryGraphicImageType temporaryGraphicImageType);
    }
}

/*
 * Declares Init and a lookup that returns a file path string for a TemporaryGraphicImageType
 * value.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS
{
    internal interface ITemporaryGraphicImagesManager
    {
        void Init();

        string GetFilePath(TemporaryGraphicImageType temporaryGraphicImageType);
    }
}

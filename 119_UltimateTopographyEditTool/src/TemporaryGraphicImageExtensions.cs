/*
 * Maps each temporary graphic image type to the file name of its PNG image.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

static class TemporaryGraphicImageExtensions
{
    /// <summary>
    /// The names are returned exactly as written, including case and extension.
    /// </summary>
    public static string ToDisplayName(this TemporaryGraphicImageType type)
    {
        switch (type)
        {
            case TemporaryGraphicImageType.Default:
                return "defaultImage.png";
            case TemporaryGraphicImageType.Selected:
                return "selectedImage.png";
            case TemporaryGraphicImageType.PrehighlightedSelected:
                return "prehighlightedSelectedImage.png";
            case TemporaryGraphicImageType.PrehighlightedUnselected:
                return "prehighlightedUnselectedImage.png";
            case TemporaryGraphicImageType.HalfTone:
                return "halfToneImage.png";
            // Any value outside the five listed cases, such as an integer cast to the enum, throws
            // ArgumentOutOfRangeException instead of returning a name.
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}

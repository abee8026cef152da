/*
 * Maps each temporary-graphic image type to the file name of its icon.
 */
using System;

namespace UltimateTopographyEditTool.Common.EnumsNS;

internal static class TemporaryGraphicImageTypeExtensions
{
    public static string GetFileName(this TemporaryGraphicImageType temporaryGraphicImageType)
    {
        // File names are fixed strings, not built from the enum names; for example
        // PrehighlightedSelected maps to Highlighted.ico. Any value not listed throws
        // ArgumentOutOfRangeException.
        return temporaryGraphicImageType switch
        {
            TemporaryGraphicImageType.Default => "Default.ico",
            TemporaryGraphicImageType.Selected => "Selected.ico",
            TemporaryGraphicImageType.PrehighlightedSelected => "Highlighted.ico",
            TemporaryGraphicImageType.PrehighlightedUnselected => "itsPrehighlightedUnselected.ico",
            TemporaryGraphicImageType.HalfTone => "HalfTone.ico",
            _ => throw new ArgumentOutOfRangeException(nameof(temporaryGraphicImageType), temporaryGraphicImageType, null),
        };
    }
}

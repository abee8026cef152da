/*
 * Maps each temporary-graphic image state to a fixed relative file path under
 * TemporaryGraphicImages, one PNG per state.
 */
using System;

namespace UltimateTopographyEditTool.Common.EnumsNS;

internal static class TemporaryGraphicImageTypeExtensions
{
    public static string GetFileName(this TemporaryGraphicImageType temporaryGraphicImageType)
    {
        // Paths start with a backslash and have no drive or root folder; undefined enum values
        // throw ArgumentOutOfRangeException.
        return temporaryGraphicImageType switch
        {
            TemporaryGraphicImageType.Default => "\\TemporaryGraphicImages\\temp1.png",
            TemporaryGraphicImageType.Selected => "\\TemporaryGraphicImages\\temp1_s.png",
            TemporaryGraphicImageType.PrehighlightedSelected => "\\TemporaryGraphicImages\\temp1_ph_s.png",
            TemporaryGraphicImageType.PrehighlightedUnselected => "\\TemporaryGraphicImages\\temp1_ph.png",
            TemporaryGraphicImageType.HalfTone => "\\TemporaryGraphicImages\\temp1_f.png",
            _ => throw new ArgumentOutOfRangeException(nameof(temporaryGraphicImageType),
                temporaryGraphicImageType, null)
        };
    }
}

/*
 * Classifies a face normal's Z component as pointing up, down or vertical, and tests whether a
 * wanted orientation accepts another.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Common.Extensions;

internal static class NormalOrientationExtension
{
    public static NormalOrientation GetNormalOrientation(double faceNormalZ)
    {
        // Near-zero values snap to zero, so 0.00005 gives Vertical while -0.3 gives Down.
        if (Math.Abs(faceNormalZ) < 0.000_1)
        {
            faceNormalZ = 0;
        }

        switch (Math.Sign(faceNormalZ))
        {
            case 1:
                return NormalOrientation.Up;
            case 0:
                return NormalOrientation.Vertical;
            case -1:
                return NormalOrientation.Down;
            default:
                return NormalOrientation.Up;
        }
    }

    public static bool IsFit(this NormalOrientation normalOrientation, NormalOrientation normalOrientationToCheck)
    {
        // Vertical fits any orientation: Up fits Up and Vertical but not Down.
        return normalOrientation.Equals(normalOrientationToCheck) ||
               normalOrientationToCheck.Equals(NormalOrientation.Vertical);
    }
}

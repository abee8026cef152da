/*
 * Classifies the Z component of a face normal as up, down or level, and checks an orientation
 * against a required one.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

using System;

namespace UltimateTopographyEditTool.Common.Extensions;

/// <summary>
/// Extension methods for normal orientations.
/// </summary>
internal static class NormalOrientationExtension
{
    #region Public methods

    public static NormalOrientation GetNormalOrientation(this double faceNormalZ)
    {
        // Near-zero values are set to zero, so tiny numeric noise such as 5E-11 classifies as
        // Zero.
        if (Math.Abs(faceNormalZ) < 1E-10)
            faceNormalZ = 0;

        return Math.Sign(faceNormalZ) switch
        {
            1 => NormalOrientation.Up,
            0 => NormalOrientation.Zero,
            -1 => NormalOrientation.Down,
            _ => NormalOrientation.Up,
        };
    }

    /// <summary>
    /// A Zero orientation to check always fits; for example Up fits Up or Zero but not Down.
    /// </summary>
    public static bool IsFit(this NormalOrientation normalOrientation, NormalOrientation normalOrientationToCheck) =>
        normalOrientation.Equals(normalOrientationToCheck) || NormalOrientation.Zero.Equals(normalOrientationToCheck);
    #endregion
}

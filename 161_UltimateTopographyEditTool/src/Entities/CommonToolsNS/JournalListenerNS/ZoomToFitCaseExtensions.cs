/*
 * Maps each ZoomToFitCase value to a label string, a view direction and a right direction. Each
 * Face, Arrow, Edge and Corner case is named after sides, and its view vector takes one sign per
 * named side: Front +Y, Back -Y, Left +X, Right -X, Top -Z, Bottom +Z. The three methods are
 * separate switches over the same cases, and each throws ArgumentOutOfRangeException for any value
 * it does not list. A new enum member therefore has to be added to all three, or the missing one
 * throws.
 */
using Autodesk.Revit.DB;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;

/// <summary>
/// As extension methods these are called straight on a value, such as
/// zoomToFitCase.GetViewDirection(). Nothing is cached, and the Negate and constructor calls build
/// a new XYZ each time.
/// </summary>
internal static class ZoomToFitCaseExtensions
{
    /// <summary>
    /// Each label is the member's identifier written out as a literal, so it matches what ToString
    /// gives for these values. A value outside the list throws instead of producing a number as
    /// text.
    /// </summary>
    public static string GetName(this ZoomToFitCase zoomToFitCase)
    {
        return zoomToFitCase switch
        {
            ZoomToFitCase.MButtonDblClk => "MButtonDblClk",
            ZoomToFitCase.FaceTop => "FaceTop",
            ZoomToFitCase.FaceBack => "FaceBack",
            ZoomToFitCase.FaceBottom => "FaceBottom",
            ZoomToFitCase.FaceFront => "FaceFront",
            ZoomToFitCase.FaceLeft => "FaceLeft",
            ZoomToFitCase.FaceRight => "FaceRight",
            ZoomToFitCase.ArrowTop => "ArrowTop",
            ZoomToFitCase.ArrowFront => "ArrowFront",
            ZoomToFitCase.ArrowBottom => "ArrowBottom",
            ZoomToFitCase.ArrowBack => "ArrowBack",
            ZoomToFitCase.ArrowRight => "ArrowRight",
            ZoomToFitCase.ArrowLeft => "ArrowLeft",
            ZoomToFitCase.EdgeFronTop => "EdgeFronTop",
            ZoomToFitCase.EdgeFrontBottom => "EdgeFrontBottom",
            ZoomToFitCase.EdgeBackBottom => "EdgeBackBottom",
            ZoomToFitCase.EdgeBackTop => "EdgeBackTop",
            ZoomToFitCase.EdgeLeftTop => "EdgeLeftTop",
            ZoomToFitCase.EdgeLeftBottom => "EdgeLeftBottom",
            ZoomToFitCase.EdgeRightBottom => "EdgeRightBottom",
            ZoomToFitCase.EdgeRightTop => "EdgeRightTop",
            ZoomToFitCase.EdgeFrontRight => "EdgeFrontRight",
            ZoomToFitCase.EdgeBackRight => "EdgeBackRight",
            ZoomToFitCase.EdgeBackLeft => "EdgeBackLeft",
            ZoomToFitCase.EdgeFrontLeft => "EdgeFrontLeft",
            ZoomToFitCase.CornerFrontRightTop => "CornerFrontRightTop",
            ZoomToFitCase.CornerBackRightTop => "CornerBackRightTop",
            ZoomToFitCase.CornerBackLeftTop => "CornerBackLeftTop",
            ZoomToFitCase.CornerFrontLeftTop => "CornerFrontLeftTop",
            ZoomToFitCase.CornerFrontLeftBottom => "CornerFrontLeftBottom",
            ZoomToFitCase.CornerFrontRightBottom => "CornerFrontRightBottom",
            ZoomToFitCase.CornerBackRightBottom => "CornerBackRightBottom",
            ZoomToFitCase.CornerBackLeftBottom => "CornerBackLeftBottom",
            ZoomToFitCase.Selection => "Selection",
            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null)
        };
    }

    /// <summary>
    /// Gives the camera direction for a case. A null result, returned for MButtonDblClk and Selection, means
    /// the case carries no direction of its own. A Face case and the Arrow case for the same side
    /// share one vector, for example FaceTop and ArrowTop both give -Z. Unknown values throw.
    /// </summary>
    public static XYZ? GetViewDirection(this ZoomToFitCase zoomToFitCase)
    {
        // Edge cases give each of their two named sides 2√3 (about 3.46) and the remaining axis 1.
        // EdgeFronTop therefore yields (1, 3.46, -3.46), whose length is √(1 + 12 + 12) = 5, so
        // these are not unit vectors. Corner cases put one equal magnitude on all three axes, each
        // signed by its side. CornerFrontRightTop, for example, points along (-1, 1, -1) scaled by
        // √7/63, about 0.042 per axis.
        return zoomToFitCase switch
        {
            ZoomToFitCase.MButtonDblClk => null,
            ZoomToFitCase.FaceTop => XYZ.BasisZ.Negate(),
            ZoomToFitCase.FaceBack => XYZ.BasisY.Negate(),
            ZoomToFitCase.FaceBottom => XYZ.BasisZ,
            ZoomToFitCase.FaceFront => XYZ.BasisY,
            ZoomToFitCase.FaceLeft => XYZ.BasisX,
            ZoomToFitCase.FaceRight => XYZ.BasisX.Negate(),
            ZoomToFitCase.ArrowTop => XYZ.BasisZ.Negate(),
            ZoomToFitCase.ArrowFront => XYZ.BasisY,
            ZoomToFitCase.ArrowBottom => XYZ.BasisZ,
            ZoomToFitCase.ArrowBack => XYZ.BasisY.Negate(),
            ZoomToFitCase.ArrowRight => XYZ.BasisX.Negate(),
            ZoomToFitCase.ArrowLeft => XYZ.BasisX,
            ZoomToFitCase.EdgeFronTop => new XYZ(1, Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeFrontBottom => new XYZ(1, Math.Sqrt(3) * 2, Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeBackBottom => new XYZ(1, -Math.Sqrt(3) * 2, Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeBackTop => new XYZ(1, -Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeLeftTop => new XYZ(Math.Sqrt(3) * 2, 1, -Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeLeftBottom => new XYZ(Math.Sqrt(3) * 2, 1, Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeRightBottom => new XYZ(-Math.Sqrt(3) * 2, 1, Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeRightTop => new XYZ(-Math.Sqrt(3) * 2, 1, -Math.Sqrt(3) * 2),
            ZoomToFitCase.EdgeFrontRight => new XYZ(-Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeBackRight => new XYZ(-Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeBackLeft => new XYZ(Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeFrontLeft => new XYZ(Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerFrontRightTop => new XYZ(-Math.Sqrt(7) / 63, Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerBackRightTop => new XYZ(-Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerBackLeftTop => new XYZ(Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerFrontLeftTop => new XYZ(Math.Sqrt(7) / 63, Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerFrontLeftBottom => new XYZ(Math.Sqrt(7) / 63, Math.Sqrt(7) / 63, Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerFrontRightBottom => new XYZ(-Math.Sqrt(7) / 63, Math.Sqrt(7) / 63, Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerBackRightBottom => new XYZ(-Math.Sqrt(7) / 63, -Math.Sqrt(7) / 63, Math.Sqrt(7) / 63),
            ZoomToFitCase.CornerBackLeftBottom => new XYZ(1 / Math.Sqrt(3), -1 / Math.Sqrt(3), 1 / Math.Sqrt(3)),
            ZoomToFitCase.Selection => null,
            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null)
        };
    }

    /// <summary>
    /// Gives the right-hand direction for a case. It is null for MButtonDblClk, Selection and every Face
    /// and Arrow case, so only Edge and Corner cases set it. Unknown values throw.
    /// </summary>
    public static XYZ? GetRightDirection(this ZoomToFitCase zoomToFitCase)
    {
        // The two Edge cases on one side, its top and its bottom, share a right vector: Front
        // gives +X, Back -X, Left -Y and Right +Y. The four Edge cases that pair Front or Back
        // with Left or Right use (±2√3, ±2√3, 1). Each Corner reuses the vector of the one among
        // these that shares its two horizontal sides. EdgeFrontRight, CornerFrontRightTop and
        // CornerFrontRightBottom therefore all give (3.46, 3.46, 1), which has length 5.
        return zoomToFitCase switch
        {
            ZoomToFitCase.MButtonDblClk => null,
            ZoomToFitCase.FaceTop => null,
            ZoomToFitCase.FaceBack => null,
            ZoomToFitCase.FaceBottom => null,
            ZoomToFitCase.FaceFront => null,
            ZoomToFitCase.FaceLeft => null,
            ZoomToFitCase.FaceRight => null,
            ZoomToFitCase.ArrowTop => null,
            ZoomToFitCase.ArrowFront => null,
            ZoomToFitCase.ArrowBottom => null,
            ZoomToFitCase.ArrowBack => null,
            ZoomToFitCase.ArrowRight => null,
            ZoomToFitCase.ArrowLeft => null,
            ZoomToFitCase.EdgeFronTop => XYZ.BasisX,
            ZoomToFitCase.EdgeFrontBottom => XYZ.BasisX,
            ZoomToFitCase.EdgeBackBottom => XYZ.BasisX.Negate(),
            ZoomToFitCase.EdgeBackTop => XYZ.BasisX.Negate(),
            ZoomToFitCase.EdgeLeftTop => XYZ.BasisY.Negate(),
            ZoomToFitCase.EdgeLeftBottom => XYZ.BasisY.Negate(),
            ZoomToFitCase.EdgeRightBottom => XYZ.BasisY,
            ZoomToFitCase.EdgeRightTop => XYZ.BasisY,
            ZoomToFitCase.EdgeFrontRight => new XYZ(Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeBackRight => new XYZ(-Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeBackLeft => new XYZ(-Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.EdgeFrontLeft => new XYZ(Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerFrontRightTop => new XYZ(Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerBackRightTop => new XYZ(-Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerBackLeftTop => new XYZ(-Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerFrontLeftTop => new XYZ(Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerFrontLeftBottom => new XYZ(Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerFrontRightBottom => new XYZ(Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerBackRightBottom => new XYZ(-Math.Sqrt(3) * 2, Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.CornerBackLeftBottom => new XYZ(-Math.Sqrt(3) * 2, -Math.Sqrt(3) * 2, 1),
            ZoomToFitCase.Selection => null,
            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null)
        };
    }
}

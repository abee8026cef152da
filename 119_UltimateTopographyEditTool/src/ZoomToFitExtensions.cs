/*
 * Maps each ZoomToFitCase to a label string, a unit direction vector and an optional axis. The
 * three switches cover the same 33 cases: one middle-button double click, six faces, six arrows,
 * twelve edges and eight corners. Each switch throws ArgumentOutOfRangeException for any other
 * value, so a new case needs an arm in all three. Directions point from the named sides toward the
 * opposite ones, and only edge and corner cases get an axis.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// These are extension methods, so callers write zoomToFitCase.GetDirection(); all three are
/// stateless lookups.
/// </summary>
internal static class ZoomToFitExtensions
{
    /// <summary>
    /// Every label has the same suffix, with four fields of -1 and a null view name; only the REC
    /// identifier changes per case. Corners carry two numbers in it and all other cases one. The
    /// strings are returned as written and are not derived from the direction or axis.
    /// </summary>
    public static string GetLabel(this ZoomToFitCase zoomToFitCase)
        => zoomToFitCase switch
        {
            ZoomToFitCase.MButtonDblClk =>
                "REC: BREP-001 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceTop =>
                "REC: BREP-036 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceBack =>
                "REC: BREP-070 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceBottom =>
                "REC: BREP-083 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceFront =>
                "REC: BREP-071 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceLeft =>
                "REC: BREP-010 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.FaceRight =>
                "REC: BREP-079 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowTop =>
                "REC: ARROW-ZFAC-001 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowFront =>
                "REC: ARROW-ZFAC-025 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowBottom =>
                "REC: ARROW-ZFAC-019 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowBack =>
                "REC: ARROW-ZFAC-042 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowRight =>
                "REC: ARROW-ZFAC-035 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.ArrowLeft =>
                "REC: ARROW-ZFAC-011 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeFronTop =>
                "REC: BREP-044 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeFrontBottom =>
                "REC: BREP-042 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeBackBottom =>
                "REC: BREP-072 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeBackTop =>
                "REC: BREP-094 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeLeftTop =>
                "REC: BREP-049 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeLeftBottom =>
                "REC: BREP-013 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeRightBottom =>
                "REC: BREP-034 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeRightTop =>
                "REC: BREP-051 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeFrontRight =>
                "REC: BREP-029 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeBackRight =>
                "REC: BREP-035 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeBackLeft =>
                "REC: BREP-058 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.EdgeFrontLeft =>
                "REC: BREP-059 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerFrontRightTop =>
                "REC: BREP-020-015 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerBackRightTop =>
                "REC: BREP-020-029 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerBackLeftTop =>
                "REC: BREP-028-010 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerFrontLeftTop =>
                "REC: BREP-028-033 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerFrontLeftBottom =>
                "REC: BREP-032-048 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerFrontRightBottom =>
                "REC: BREP-032-063 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerBackRightBottom =>
                "REC: BREP-031-086 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",
            ZoomToFitCase.CornerBackLeftBottom =>
                "REC: BREP-031-061 | FaceDT: -1 | FaceDP: -1 | FaceNT: -1 | FaceNP: -1 | ViewName: <null>",

            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null),
        };

    /// <summary>
    /// Returns a unit vector that points from the named side or sides toward the opposite side,
    /// taking top as +Z, front as -Y and right as +X. So FaceTop gives -Z, FaceFront gives +Y and
    /// FaceLeft gives +X. Each arrow case gives the same vector as the face of the same name. Edges
    /// combine two negated axes and corners three, which is why the components are scaled.
    /// MButtonDblClk returns null, so callers must handle a null direction.
    /// </summary>
    public static XYZ GetDirection(this ZoomToFitCase zoomToFitCase)
    {
        // Edge scale: two components of sqrt(1/2) ≈ 0.7071 give a length of sqrt(0.5 + 0.5) = 1,
        // as in EdgeFronTop (0, 0.7071, -0.7071).
        var d = Math.Sqrt(1.0 / 2);
        // Corner scale: three components of sqrt(1/3) ≈ 0.57735 give a length of sqrt(3 × 1/3) =
        // 1, as in CornerFrontRightTop (-0.57735, 0.57735, -0.57735).
        var d2 = Math.Sqrt(1.0 / 3);

        // CornerBackLeftBottom writes its components as the literal 0.577350269, which is
        // sqrt(1/3) rounded to nine decimals, so its length matches the other corners to about
        // 1e-9.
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
            ZoomToFitCase.EdgeFronTop => new XYZ(0, d, -d),
            ZoomToFitCase.EdgeFrontBottom => new XYZ(0, d, d),
            ZoomToFitCase.EdgeBackBottom => new XYZ(0, -d, d),
            ZoomToFitCase.EdgeBackTop => new XYZ(0, -d, -d),
            ZoomToFitCase.EdgeLeftTop => new XYZ(d, 0, -d),
            ZoomToFitCase.EdgeLeftBottom => new XYZ(d, 0, d),
            ZoomToFitCase.EdgeRightBottom => new XYZ(-d, 0, d),
            ZoomToFitCase.EdgeRightTop => new XYZ(-d, 0, -d),
            ZoomToFitCase.EdgeFrontRight => new XYZ(-d, d, 0),
            ZoomToFitCase.EdgeBackRight => new XYZ(-d, -d, 0),
            ZoomToFitCase.EdgeBackLeft => new XYZ(d, -d, 0),
            ZoomToFitCase.EdgeFrontLeft => new XYZ(d, d, 0),
            ZoomToFitCase.CornerFrontRightTop => new XYZ(-d2, d2, -d2),
            ZoomToFitCase.CornerBackRightTop => new XYZ(-d2, -d2, -d2),
            ZoomToFitCase.CornerBackLeftTop => new XYZ(d2, -d2, -d2),
            ZoomToFitCase.CornerFrontLeftTop => new XYZ(d2, d2, -d2),
            ZoomToFitCase.CornerFrontLeftBottom => new XYZ(d2, d2, d2),
            ZoomToFitCase.CornerFrontRightBottom => new XYZ(-d2, d2, d2),
            ZoomToFitCase.CornerBackRightBottom => new XYZ(-d2, -d2, d2),
            ZoomToFitCase.CornerBackLeftBottom => new XYZ(0.577350269, -0.577350269, 0.577350269),

            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null),
        };
    }

    /// <summary>
    /// Returns null for the click, face and arrow cases. For edges and corners it returns a
    /// horizontal unit vector (z = 0) that is perpendicular to the case's GetDirection vector. The
    /// axis depends only on the front/back and left/right sides named, so top and bottom variants
    /// share it. Front and back edges paired with top or bottom use ±X, and left and right ones use
    /// ±Y. A vertical edge shares one diagonal with both corners of the same horizontal pair:
    /// EdgeFrontRight and both FrontRight corners give (0.7071, 0.7071, 0).
    /// </summary>
    public static XYZ GetAxis(this ZoomToFitCase zoomToFitCase)
    {
        // Same sqrt(1/2) scale as in GetDirection, so diagonal axes such as (-0.7071, 0.7071, 0)
        // have a length of 1.
        var d = Math.Sqrt(1.0 / 2);

        // Perpendicularity example for CornerBackRightTop: the direction (-0.57735, -0.57735,
        // -0.57735) dotted with the axis (-0.7071, 0.7071, 0) gives 0.408 - 0.408 + 0 = 0.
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
            ZoomToFitCase.EdgeFrontRight => new XYZ(d, d, 0),
            ZoomToFitCase.EdgeBackRight => new XYZ(-d, d, 0),
            ZoomToFitCase.EdgeBackLeft => new XYZ(-d, -d, 0),
            ZoomToFitCase.EdgeFrontLeft => new XYZ(d, -d, 0),
            ZoomToFitCase.CornerFrontRightTop => new XYZ(d, d, 0),
            ZoomToFitCase.CornerBackRightTop => new XYZ(-d, d, 0),
            ZoomToFitCase.CornerBackLeftTop => new XYZ(-d, -d, 0),
            ZoomToFitCase.CornerFrontLeftTop => new XYZ(d, -d, 0),
            ZoomToFitCase.CornerFrontLeftBottom => new XYZ(d, -d, 0),
            ZoomToFitCase.CornerFrontRightBottom => new XYZ(d, d, 0),
            ZoomToFitCase.CornerBackRightBottom => new XYZ(-d, d, 0),
            ZoomToFitCase.CornerBackLeftBottom => new XYZ(-d, -d, 0),

            _ => throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null),
        };
    }
}

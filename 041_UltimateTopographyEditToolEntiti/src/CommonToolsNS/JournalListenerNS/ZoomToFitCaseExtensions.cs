/*
 * Maps each ZoomToFitCase to three things: a Russian display label, the direction the camera looks
 * along, and a camera right direction. The directions use one convention: front is the -Y side,
 * left is the -X side and top is the +Z side. Each view vector points from the named side across
 * the model. MButtonDblClk has no direction, and every face and arrow case has no right direction,
 * so callers must handle null. An enum value not listed in a switch throws
 * ArgumentOutOfRangeException rather than falling back to a default.
 */
using System;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;

internal static class ZoomToFitCaseExtensions
{
    /// <summary>
    /// Returns a fixed human-readable label for the case. The labels name the kind of control
    /// (face, arrow, edge or corner) and the sides it touches.
    /// </summary>
    public static string GetName(this ZoomToFitCase zoomToFitCase)
    {
        switch (zoomToFitCase)
        {
            case ZoomToFitCase.MButtonDblClk:
                return "Средняя кнопка двойной клик";
            case ZoomToFitCase.FaceTop:
                return "Грань верхняя";
            case ZoomToFitCase.FaceBack:
                return "Грань задняя";
            case ZoomToFitCase.FaceBottom:
                return "Грань нижняя";
            case ZoomToFitCase.FaceFront:
                return "Грань передняя";
            case ZoomToFitCase.FaceLeft:
                return "Грань левая";
            case ZoomToFitCase.FaceRight:
                return "Грань правая";
            case ZoomToFitCase.ArrowTop:
                return "Стрелка верхняя";
            case ZoomToFitCase.ArrowFront:
                return "Стрелка передняя";
            case ZoomToFitCase.ArrowBottom:
                return "Стрелка нижняя";
            case ZoomToFitCase.ArrowBack:
                return "Стрелка задняя";
            case ZoomToFitCase.ArrowRight:
                return "Стрелка правая";
            case ZoomToFitCase.ArrowLeft:
                return "Стрелка левая";
            case ZoomToFitCase.EdgeFronTop:
                return "Ребро перед-верх";
            case ZoomToFitCase.EdgeFrontBottom:
                return "Ребро перед-низ";
            case ZoomToFitCase.EdgeBackBottom:
                return "Ребро зад-низ";
            case ZoomToFitCase.EdgeBackTop:
                return "Ребро зад-верх";
            case ZoomToFitCase.EdgeLeftTop:
                return "Ребро лев-верх";
            case ZoomToFitCase.EdgeLeftBottom:
                return "Ребро лев-низ";
            case ZoomToFitCase.EdgeRightBottom:
                return "Ребро прав-низ";
            case ZoomToFitCase.EdgeRightTop:
                return "Ребро прав-верх";
            case ZoomToFitCase.EdgeFrontRight:
                return "Ребро перед-право";
            case ZoomToFitCase.EdgeBackRight:
                return "Ребро зад-право";
            case ZoomToFitCase.EdgeBackLeft:
                return "Ребро зад-лево";
            case ZoomToFitCase.EdgeFrontLeft:
                return "Ребро перед-лево";
            case ZoomToFitCase.CornerFrontRightTop:
                return "Угол перед-право-верхний";
            case ZoomToFitCase.CornerBackRightTop:
                return "Угол зад-право-верхний";
            case ZoomToFitCase.CornerBackLeftTop:
                return "Угол зад-лево-верхний";
            case ZoomToFitCase.CornerFrontLeftTop:
                return "Угол перед-лево-верхний";
            case ZoomToFitCase.CornerFrontLeftBottom:
                return "Угол перед-лево-нижний";
            case ZoomToFitCase.CornerFrontRightBottom:
                return "Угол перед-право-нижний";
            case ZoomToFitCase.CornerBackRightBottom:
                return "Угол зад-право-нижний";
            case ZoomToFitCase.CornerBackLeftBottom:
                return "Угол зад-лево-нижний";
            // Reached only for values outside the cases listed above, for example an integer cast
            // to the enum.
            default:
                throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null);
        }
    }

    /// <summary>
    /// Returns the look direction for the case, or null for MButtonDblClk, which has no fixed
    /// orientation.
    /// </summary>
    public static XYZ? GetViewDirection(this ZoomToFitCase zoomToFitCase)
    {
        switch (zoomToFitCase)
        {
            case ZoomToFitCase.MButtonDblClk:
                return null;
            // Face cases look straight at one side along a single axis. FaceTop gives (0,0,-1),
            // looking down from above. FaceFront gives (0,1,0), looking from the -Y side toward
            // +Y.
            case ZoomToFitCase.FaceTop:
                return XYZ.BasisZ.Negate();
            case ZoomToFitCase.FaceBack:
                return XYZ.BasisY.Negate();
            case ZoomToFitCase.FaceBottom:
                return XYZ.BasisZ;
            case ZoomToFitCase.FaceFront:
                return XYZ.BasisY;
            case ZoomToFitCase.FaceLeft:
                return XYZ.BasisX;
            case ZoomToFitCase.FaceRight:
                return XYZ.BasisX.Negate();
            // Arrow cases return the same axis vectors as the face of the same name.
            case ZoomToFitCase.ArrowTop:
                return XYZ.BasisZ.Negate();
            case ZoomToFitCase.ArrowFront:
                return XYZ.BasisY;
            case ZoomToFitCase.ArrowBottom:
                return XYZ.BasisZ;
            case ZoomToFitCase.ArrowBack:
                return XYZ.BasisY.Negate();
            case ZoomToFitCase.ArrowRight:
                return XYZ.BasisX.Negate();
            case ZoomToFitCase.ArrowLeft:
                return XYZ.BasisX;
            // Edge cases sit halfway between two faces. Each nonzero component is Math.Sqrt(2)*0.5
            // ≈ 0.7071, so the vector has length 1, since 0.5+0.5=1. EdgeFronTop (0, 0.7071,
            // -0.7071) looks toward +Y from the front and down from the top at 45 degrees.
            case ZoomToFitCase.EdgeFronTop:
                return new XYZ(0, Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeFrontBottom:
                return new XYZ(0, Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeBackBottom:
                return new XYZ(0, -Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeBackTop:
                return new XYZ(0, -Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeLeftTop:
                return new XYZ(Math.Sqrt(2) * 0.5, 0, -Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeLeftBottom:
                return new XYZ(Math.Sqrt(2) * 0.5, 0, Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeRightBottom:
                return new XYZ(-Math.Sqrt(2) * 0.5, 0, Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeRightTop:
                return new XYZ(-Math.Sqrt(2) * 0.5, 0, -Math.Sqrt(2) * 0.5);
            case ZoomToFitCase.EdgeFrontRight:
                // Edges between two vertical faces keep Z at 0, so the camera stays level.
                // EdgeFrontRight (-0.7071, 0.7071, 0) looks from the +X, -Y corner toward the
                // opposite side.
                return new XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeBackRight:
                return new XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeBackLeft:
                return new XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeFrontLeft:
                return new XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            // Corner cases set all three components to the same size, Math.Sqrt(7)/8*0.5 ≈ 0.1654,
            // so the vector points along a diagonal of the box. The signs follow the side
            // convention: front gives +Y, right gives -X and top gives -Z. This vector's length is
            // about 0.286.
            case ZoomToFitCase.CornerFrontRightTop:
                return new XYZ(-Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerBackRightTop:
                return new XYZ(-Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerBackLeftTop:
                return new XYZ(Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerFrontLeftTop:
                return new XYZ(Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerFrontLeftBottom:
                return new XYZ(Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerFrontRightBottom:
                return new XYZ(-Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerBackRightBottom:
                return new XYZ(-Math.Sqrt(7) / 8 * 0.5, -Math.Sqrt(7) / 8 * 0.5, Math.Sqrt(7) / 8 * 0.5);
            case ZoomToFitCase.CornerBackLeftBottom:
                // This corner uses components of 1.0/4*0.5 = 0.125 instead of 0.1654. The sign
                // pattern (+X, -Y, +Z) still matches back, left and bottom, so the direction is
                // the same diagonal.
                return new XYZ(1.0 / 4 * 0.5, -1.0 / 4 * 0.5, 1.0 / 4 * 0.5);
            default:
                throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null);
        }
    }

    /// <summary>
    /// Returns the camera right direction for cases that view the model at an angle. The result is
    /// null for MButtonDblClk and for all face and arrow cases, so a caller has to derive or keep
    /// its own right vector there.
    /// </summary>
    public static XYZ? GetRightDirection(this ZoomToFitCase zoomToFitCase)
    {
        switch (zoomToFitCase)
        {
            case ZoomToFitCase.MButtonDblClk:
                return null;
            case ZoomToFitCase.FaceTop:
                return null;
            case ZoomToFitCase.FaceBack:
                return null;
            case ZoomToFitCase.FaceBottom:
                return null;
            case ZoomToFitCase.FaceFront:
                return null;
            case ZoomToFitCase.FaceLeft:
                return null;
            case ZoomToFitCase.FaceRight:
                return null;
            case ZoomToFitCase.ArrowTop:
                return null;
            case ZoomToFitCase.ArrowFront:
                return null;
            case ZoomToFitCase.ArrowBottom:
                return null;
            case ZoomToFitCase.ArrowBack:
                return null;
            case ZoomToFitCase.ArrowRight:
                return null;
            case ZoomToFitCase.ArrowLeft:
                return null;
            case ZoomToFitCase.EdgeFronTop:
                // Edges between front or back and top or bottom look in the Y-Z plane, so X is
                // perpendicular to the view. Front edges use +X and back edges use -X.
                return XYZ.BasisX;
            case ZoomToFitCase.EdgeFrontBottom:
                return XYZ.BasisX;
            case ZoomToFitCase.EdgeBackBottom:
                return XYZ.BasisX.Negate();
            case ZoomToFitCase.EdgeBackTop:
                return XYZ.BasisX.Negate();
            case ZoomToFitCase.EdgeLeftTop:
                // Left edges use -Y and right edges use +Y. Both are perpendicular to view vectors
                // that have no Y component.
                return XYZ.BasisY.Negate();
            case ZoomToFitCase.EdgeLeftBottom:
                return XYZ.BasisY.Negate();
            case ZoomToFitCase.EdgeRightBottom:
                return XYZ.BasisY;
            case ZoomToFitCase.EdgeRightTop:
                return XYZ.BasisY;
            case ZoomToFitCase.EdgeFrontRight:
                // For vertical edges the right vector is horizontal and at 90 degrees to the view
                // vector. For EdgeFrontRight, view (-0.7071, 0.7071, 0) dotted with right (0.7071,
                // 0.7071, 0) gives -0.5+0.5 = 0.
                return new XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeBackRight:
                return new XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeBackLeft:
                return new XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.EdgeFrontLeft:
                return new XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerFrontRightTop:
                // Corner right vectors stay horizontal with Z at 0. They are perpendicular to the
                // corner's view vector: for CornerFrontRightTop, -0.1654*0.7071 + 0.1654*0.7071 =
                // 0.
                return new XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerBackRightTop:
                return new XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerBackLeftTop:
                return new XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerFrontLeftTop:
                return new XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerFrontLeftBottom:
                // Each bottom corner reuses the right vector of the top corner above it. Only the
                // view's Z sign differs between them, and that does not change the dot product
                // with a horizontal vector.
                return new XYZ(Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerFrontRightBottom:
                return new XYZ(Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerBackRightBottom:
                return new XYZ(-Math.Sqrt(2) * 0.5, Math.Sqrt(2) * 0.5, 0);
            case ZoomToFitCase.CornerBackLeftBottom:
                return new XYZ(-Math.Sqrt(2) * 0.5, -Math.Sqrt(2) * 0.5, 0);
            default:
                // Same guard as in the other methods: unlisted enum values throw.
                throw new ArgumentOutOfRangeException(nameof(zoomToFitCase), zoomToFitCase, null);
        }
    }
}

/*
 * Lists 34 cases: a middle-button double click, six faces, six arrows, twelve edges and eight
 * corners, then Selection.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS
{
    /// <summary>
    /// Members get implicit ints from 0 in declaration order, so MButtonDblClk is 0, FaceTop is 1,
    /// CornerBackLeftBottom is 32 and Selection is 33. Inserting a member anywhere but the end
    /// renumbers every later one.
    /// </summary>
    internal enum ZoomToFitCase
    {
        MButtonDblClk,
        FaceTop,
        FaceBack,
        FaceBottom,
        FaceFront,
        FaceLeft,
        FaceRight,
        ArrowTop,
        ArrowFront,
        ArrowBottom,
        ArrowBack,
        ArrowRight,
        ArrowLeft,
        EdgeFronTop,
        EdgeFrontBottom,
        EdgeBackBottom,
        EdgeBackTop,
        EdgeLeftTop,
        EdgeLeftBottom,
        EdgeRightBottom,
        EdgeRightTop,
        EdgeFrontRight,
        EdgeBackRight,
        EdgeBackLeft,
        EdgeFrontLeft,
        CornerFrontRightTop,
        CornerBackRightTop,
        CornerBackLeftTop,
        CornerFrontLeftTop,
        CornerFrontLeftBottom,
        CornerFrontRightBottom,
        CornerBackRightBottom,
        CornerBackLeftBottom,
        // Named by the callers; the enum lacked them.
        Selection
    }
}

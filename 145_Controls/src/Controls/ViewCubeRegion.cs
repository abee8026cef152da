/*
 * View cube regions in contiguous blocks: MButtonDblClk is 0, six faces take 1 to 6, six arrows
 * take 7 to 12, twelve edges take 13 to 24 and eight corners take 25 to 32, for 33 values in all.
 */
namespace Controls;

internal enum ViewCubeRegion
{
    MButtonDblClk = 0,
    FaceTop = 1,
    FaceBack = 2,
    FaceBottom = 3,
    FaceFront = 4,
    FaceLeft = 5,
    FaceRight = 6,
    ArrowTop = 7,
    ArrowFront = 8,
    ArrowBottom = 9,
    ArrowBack = 10,
    ArrowRight = 11,
    ArrowLeft = 12,
    EdgeFronTop = 13,
    EdgeFrontBottom = 14,
    EdgeBackBottom = 15,
    EdgeBackTop = 16,
    EdgeLeftTop = 17,
    EdgeLeftBottom = 18,
    EdgeRightBottom = 19,
    EdgeRightTop = 20,
    EdgeFrontRight = 21,
    EdgeBackRight = 22,
    EdgeBackLeft = 23,
    EdgeFrontLeft = 24,
    CornerFrontRightTop = 25,
    CornerBackRightTop = 26,
    CornerBackLeftTop = 27,
    CornerFrontLeftTop = 28,
    CornerFrontLeftBottom = 29,
    CornerFrontRightBottom = 30,
    CornerBackRightBottom = 31,
    CornerBackLeftBottom = 32,
}

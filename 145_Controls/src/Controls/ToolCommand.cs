/*
 * Sixteen tool commands valued 0 to 15 in order, from Start to ResetSketch, so the last value is
 * the count minus one.
 */
namespace Controls;

internal enum ToolCommand
{
    Start = 0,
    PickPoints = 1,
    AddPoints = 2,
    AddFace = 3,
    SlopePath = 4,
    InsertMidPoints = 5,
    SurfaceFromEdge = 6,
    AddLines = 7,
    EditSketch = 8,
    MainProperties = 9,
    EditToposolidType = 10,
    MatchReferenceSurface = 11,
    ChangeTopoElementType = 12,
    SplitLine = 13,
    Simplify = 14,
    ResetSketch = 15,
}

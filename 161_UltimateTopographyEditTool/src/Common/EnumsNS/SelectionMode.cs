/*
 * Selection states the tool runs in: picking objects or rectangles, the first and second point of
 * a point move, adding points, drawing lines, split lines and border points. Several other
 * selectors follow. Values run without gaps from 0 to 33, so each number names exactly one member.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum SelectionMode
    {
        Intermediate = 0,
        PickByRectangle = 1,
        PickObject = 2,
        SelectSecondPointInMovePoint = 3,
        SelectFirstPointInMovePoint = 4,
        AddPoints = 5,
        InsertFamilyDrawLine = 6,
        SlopePathModifyLine = 7,
        MidPointsDrawLine = 8,
        AddLinesSelectionMode = 9,
        GetBorderPoints = 10,
        SplitLine = 11,
        MoveByMouse = 12,
        // Named by the callers; the enum lacked them.
        AdditionalSelectionPoint = 13,
        All = 14,
        Box = 15,
        ByVerticalLine = 16,
        CommonSelector = 17,
        Element = 18,
        ElementIdSelection = 19,
        Fake = 20,
        FamilyInserter = 21,
        MultiplePoints = 22,
        Normal = 23,
        PickPoints = 24,
        PickRectangle = 25,
        PointsAdder = 26,
        Rectangle = 27,
        Reference = 28,
        Select = 29,
        SelectAvailable = 30,
        SelectEntities = 31,
        SelectPoints = 32,
        Selecting = 33
    }
}

/*
 * Tool modes the editor switches between, from Start and the editing commands (points, faces,
 * lines, sketch, type, simplify) to control states such as Deactivated, ExitTool and None. Values
 * run without gaps from 0 to 35, so each number maps to exactly one member. An integer cast from
 * outside that range gives an unnamed value.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum MainMode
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
        // The states the tool's loops and windows set between the modes above.
        RestartWithRooms = 16,
        Deactivated = 17,
        PickRectangle = 18,
        Repeating = 19,
        SpecifyRegion = 20,
        ChooseElement = 21,
        EditElement = 22,
        ExitTool = 23,
        Preview = 24,
        None = 25,
        // Named by the callers; the enum lacked them.
        Edit = 26,
        EditFormations = 27,
        EditMainMode = 28,
        EditTopo = 29,
        GenerateContour = 30,
        InternalSketch = 31,
        PlanarRegion = 32,
        PostMasterMode = 33,
        SlopeArrow = 34,
        SurfaceMDS = 35
    }
}

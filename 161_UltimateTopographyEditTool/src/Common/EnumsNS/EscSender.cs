/*
 * Tags the source behind an escape or end of a tool step: the user, a button or window, an
 * updater, a keyboard or mouse hook, or a mode change. Values run without gaps from 0 to 37, so
 * each number maps to one member. None, NotSet and Nothing are distinct values, so a check against
 * one of them does not match the others.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum EscSender
    {
        Cancel = 0,
        Finish = 1,
        Updater = 2,
        User = 3,
        MovePointHook = 4,
        ChangeMainMode = 5,
        AddPointsHook = 6,
        Radiobutton = 7,
        Apply = 8,
        SpecifySurfaceHook = 9,
        SpecifySurfaceApply = 10,
        EditSketch = 11,
        Button = 12,
        Window = 13,
        NotUser = 14,
        // Named by the callers; the enum lacked them.
        ChangedMainWindow = 15,
        CommonTempPointSelector = 16,
        ESC = 17,
        ElementsSelectedInWindow = 18,
        End = 19,
        LineMeasureAddingUpdater = 20,
        MainWindow = 21,
        MatchReferenceSurfaceDown = 22,
        NonValidMarkedToposolidClicked = 23,
        None = 24,
        NotSet = 25,
        Nothing = 26,
        PointsAdder = 27,
        Revit = 28,
        SelectMarkedTopography = 29,
        SkAddFacesEscFace = 30,
        Space = 31,
        SpecifyCommandDataView = 32,
        SpecifyCommandKeyBoard = 33,
        SurfaceFromEdgeCommand = 34,
        SurfaceFromEdgeIsChainChanged = 35,
        TPP = 36,
        TempPropertySetter = 37
    }
}

// Stand-in for the host (Revit API): the groups of element types that have a default type.
namespace Autodesk.Revit.DB
{
    public enum ElementTypeGroup
    {
        GridType,
        FilledRegionType,
        FloorType,
        StairsRailingType,
        TextNoteType,
        ViewType3D,
        // Named by the callers; the enum lacked them.
        TopographyType
    }
}

// Stand-in for the host (Revit API): the host's own commands that an add-in may post.
namespace Autodesk.Revit.UI
{
    public enum PostableCommand
    {
        AcquireCoordinates,
        CopyToClipboard,
        ElementTypeProperties,
        Location,
        Materials,
        ModelLine,
        PlacePoint,
        ProjectUnits,
        ReferencePlane,
        TypeProperties,
        // Named by the callers; the enum lacked them.
        AreaFilledRegion,
        EditSketch,
        CutToClipboard,
        Paste
    }
}

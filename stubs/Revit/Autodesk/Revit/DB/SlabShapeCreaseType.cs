// Stand-in for the host (Revit API): how a crease of a slab's shape came about.
namespace Autodesk.Revit.DB
{
    public enum SlabShapeCreaseType
    {
        Boundary,
        Invalid,
        UserDrawn,
        // Named by the callers; the enum lacked them.
        Edit
    }
}

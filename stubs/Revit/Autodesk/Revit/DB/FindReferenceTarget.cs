// Stand-in for the host (Revit API): what kind of geometry a ReferenceIntersector looks for.
namespace Autodesk.Revit.DB
{
    public enum FindReferenceTarget
    {
        Element,
        Mesh,
        Edge,
        Curve,
        Face,
        All
    }
}

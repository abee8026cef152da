// Stand-in for the host (Revit API): where a shape-editing point of a slab lies.
namespace Autodesk.Revit.DB
{
    public enum SlabShapeVertexType
    {
        Corner,
        Edge,
        Interior,
        Invalid
    }
}

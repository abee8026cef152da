// Stand-in for the host (Revit API): the kinds of primitive in an index buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public enum PrimitiveType
    {
        TriangleList = 0,
        LineList = 1,
        PointList = 2
    }
}

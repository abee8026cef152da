// Stand-in for the host (Revit API): the kinds of vertex in a vertex buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public enum VertexFormatBits
    {
        Position = 0,
        PositionNormal = 1,
        PositionColored = 2,
        PositionNormalColored = 3
    }
}

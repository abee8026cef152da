// Stand-in for the host (Revit API): a stream that writes VertexPositionNormal vertices into a mapped vertex buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexStreamPositionNormal : VertexStream<VertexPositionNormal>
    {
        internal VertexStreamPositionNormal(VertexBuffer buffer) : base(buffer) { }
    }
}

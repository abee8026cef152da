// Stand-in for the host (Revit API): a stream that writes VertexPositionNormalColored vertices into a mapped vertex buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexStreamPositionNormalColored : VertexStream<VertexPositionNormalColored>
    {
        internal VertexStreamPositionNormalColored(VertexBuffer buffer) : base(buffer) { }
    }
}

// Stand-in for the host (Revit API): a stream that writes VertexPositionColored vertices into a mapped vertex buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexStreamPositionColored : VertexStream<VertexPositionColored>
    {
        internal VertexStreamPositionColored(VertexBuffer buffer) : base(buffer) { }
    }
}

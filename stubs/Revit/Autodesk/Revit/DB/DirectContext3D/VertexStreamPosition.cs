// Stand-in for the host (Revit API): a stream that writes VertexPosition vertices into a mapped vertex buffer.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class VertexStreamPosition : VertexStream<VertexPosition>
    {
        internal VertexStreamPosition(VertexBuffer buffer) : base(buffer) { }
    }
}

// Stand-in for the host (Revit API): a point of a slab shape (floor, toposolid).

namespace Autodesk.Revit.DB
{
    public class SlabShapeVertex
    {
        internal SlabShapeVertex(XYZ position, SlabShapeVertexType vertexType)
        {
            Position = position;
            VertexType = vertexType;
        }

        public XYZ Position { get; internal set; }

        public SlabShapeVertexType VertexType { get; }
    }
}

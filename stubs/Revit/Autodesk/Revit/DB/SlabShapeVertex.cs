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

        /// <summary>Whether the editor has moved the point.</summary>
        public bool HasModifiedSubElements { get; internal set; }

        public XYZ Position { get; internal set; }

        public SlabShapeVertexType VertexType { get; }
    }
}

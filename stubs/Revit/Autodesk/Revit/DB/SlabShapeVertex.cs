// Stand-in for the host (Revit API): a point of a slab shape (floor, toposolid).

namespace Autodesk.Revit.DB
{
    public class SlabShapeVertex
    {
        internal SlabShapeVertex(XYZ position)
        {
            Position = position;
        }

        public XYZ Position { get; internal set; }
    }
}

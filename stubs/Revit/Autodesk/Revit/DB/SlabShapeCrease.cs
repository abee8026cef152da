// Stand-in for the host (Revit API): a crease (split line) of a slab's shape between two of its points.
namespace Autodesk.Revit.DB
{
    public class SlabShapeCrease
    {
        internal SlabShapeCrease(SlabShapeVertex start, SlabShapeVertex end, SlabShapeCreaseType creaseType)
        {
            EndPoints = new SlabShapeVertexArray { start, end };
            CreaseType = creaseType;
        }

        public SlabShapeCreaseType CreaseType { get; }

        public Curve Curve => Line.CreateBound(EndPoints[0].Position, EndPoints[1].Position);

        public SlabShapeVertexArray EndPoints { get; }
    }
}

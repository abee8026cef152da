// Stand-in for the host (Revit API): the curve of an edge that a BRepBuilder adds.
namespace Autodesk.Revit.DB
{
    public class BRepBuilderEdgeGeometry
    {
        private BRepBuilderEdgeGeometry(Curve curve)
        {
            Curve = curve;
        }

        public static BRepBuilderEdgeGeometry Create(Curve edgeCurve) => new BRepBuilderEdgeGeometry(edgeCurve);

        internal Curve Curve { get; }
    }
}

// Stand-in for the host (Revit API): an edge of a solid, with its curve and face.
namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve _curve;
        private readonly Face _face;

        public Edge(Curve curve, Face face)
        {
            _curve = curve;
            _face = face;
        }

        public double ApproximateLength => _curve.Length;

        public Curve AsCurve() => _curve;

        public XYZ Evaluate(double parameter) => _curve.Evaluate(parameter, true);

        public Face GetFace(int index) => _face;
    }
}

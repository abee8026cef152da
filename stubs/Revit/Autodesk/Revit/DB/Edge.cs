// Stand-in for the host (Revit API): an edge of a face.
namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve _curve;
        public Edge(Curve curve)
        {
            _curve = curve;
        }
        public Curve AsCurve() => _curve;
    }
}

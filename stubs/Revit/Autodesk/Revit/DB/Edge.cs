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

        /// <summary>Stand-in only: the straight edge from one corner to the next.</summary>
        internal Edge(XYZ start, XYZ end) : this(Line.CreateBound(start, end)) { }

        public double ApproximateLength => _curve.Length;

        public Curve AsCurve() => _curve;
    }
}

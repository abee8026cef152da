// Stand-in for the host (Revit API): an edge of a face.
using System.Linq;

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

        /// <summary>The curve runs the way the face's loop runs it: reversed for the second face of the edge.</summary>
        public Curve AsCurveFollowingFace(Face face) => face == null || face == Face ? _curve : _curve.CreateReversed();

        /// <summary>Stand-in only: the face whose loop this edge was read from.</summary>
        internal Face Face { get; set; }

        /// <summary>0: the face the edge was read from; 1: the other face of its solid that has the same edge.</summary>
        public Face GetFace(int index) => index == 0 ? Face
            : Face?.Solid?.Faces.FirstOrDefault(f => f != Face && f.EdgeLoops.SelectMany(l => l).Any(e => e.Id == Id));
    }
}

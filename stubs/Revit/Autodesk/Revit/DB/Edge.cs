// Stand-in for the host (Revit API): an edge of a face.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve _curve;
        private Face[] _faces = new Face[2];

        public Edge(Curve curve)
        {
            _curve = curve;
        }

        /// <summary>Stand-in only: the straight edge from one corner to the next.</summary>
        internal Edge(XYZ start, XYZ end) : this(Line.CreateBound(start, end)) { }

        public double ApproximateLength => _curve.Length;

        public Curve AsCurve() => _curve;

        /// <summary>The edge's curve in the direction that the face's loop runs it.</summary>
        public Curve AsCurveFollowingFace(Face face)
        {
            foreach (var curve in face.GetEdgesAsCurveLoops().SelectMany(l => l))
                if (curve.GetEndPoint(0).IsAlmostEqualTo(_curve.GetEndPoint(0), 1e-6) && curve.GetEndPoint(1).IsAlmostEqualTo(_curve.GetEndPoint(1), 1e-6))
                    return _curve;
            return _curve.CreateReversed();
        }

        public XYZ Evaluate(double param) => _curve.Evaluate(param, true);

        /// <summary>Stand-in only: the face whose loop this edge was read from.</summary>
        internal Face Face { get; set; }

        /// <summary>The faces on either side as the solid's edges set them; for an edge read from a face's loop, 0: that face, 1: the other face of its solid that has the same edge.</summary>
        public Face GetFace(int index) => _faces[index] ?? (index == 0 ? Face
            : Face?.Solid?.Faces.FirstOrDefault(f => f != Face && f.EdgeLoops.SelectMany(l => l).Any(e => e.Id == Id)));

        /// <summary>Stand-in only: the faces on either side of the edge.</summary>
        internal void SetFaces(Face face0, Face face1) => _faces = new[] { face0, face1 };

        /// <summary>A reference to the edge, when it was read with one.</summary>
        public Reference Reference { get; set; }

        public System.Collections.Generic.IList<XYZ> Tessellate() => _curve.Tessellate();
    }
}

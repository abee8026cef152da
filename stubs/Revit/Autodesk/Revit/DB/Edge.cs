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
        public Curve AsCurve() => _curve;
        /// <summary>The edge's curve in the direction that the face's loop runs it.</summary>
        public Curve AsCurveFollowingFace(Face face)
        {
            foreach (var curve in face.GetEdgesAsCurveLoops().SelectMany(l => l))
                if (curve.GetEndPoint(0).IsAlmostEqualTo(_curve.GetEndPoint(0), 1e-6) && curve.GetEndPoint(1).IsAlmostEqualTo(_curve.GetEndPoint(1), 1e-6))
                    return _curve;
            return _curve.CreateReversed();
        }
        public Face GetFace(int index) => _faces[index];
        /// <summary>Stand-in only: the faces on either side of the edge.</summary>
        internal void SetFaces(Face face0, Face face1) => _faces = new[] { face0, face1 };
        public System.Collections.Generic.IList<XYZ> Tessellate() => _curve.Tessellate();
    }
}

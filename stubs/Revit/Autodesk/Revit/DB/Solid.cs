// Stand-in for the host (Revit API): a closed solid held as planar faces; volume, areas, box and line crossings are computed for real.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        public Solid(IEnumerable<Face> faces)
        {
            Faces = new FaceArray();
            Faces.AddRange(faces);
            // Like the host's geometry objects, each face has an id of its own within the solid.
            int index = 0;
            foreach (var face in Faces)
            {
                face.Solid = this;
                if (face.Id < 0)
                    face.Id = index;
                index++;
            }
        }
        /// <summary>Volume centroid, summed over the tetrahedra that the faces' loops fan to the origin.</summary>
        public XYZ ComputeCentroid()
        {
            double volume = 0;
            XYZ moment = XYZ.Zero;
            foreach (var loop in Faces.SelectMany(f => f.GetEdgesAsCurveLoops()))
            {
                var p = loop.Select(c => c.GetEndPoint(0)).ToList();
                for (int i = 1; i + 1 < p.Count; i++)
                {
                    double v = p[0].DotProduct(p[i].CrossProduct(p[i + 1])) / 6;
                    volume += v;
                    moment += (p[0] + p[i] + p[i + 1]) * (v / 4);
                }
            }
            return System.Math.Abs(volume) < 1e-12 ? XYZ.Zero : moment / volume;
        }
        /// <summary>The edges of the solid, each shared edge once.</summary>
        public EdgeArray Edges
        {
            get
            {
                var edges = new EdgeArray();
                var found = new Dictionary<int, Edge>();
                foreach (Face face in Faces)
                    foreach (Edge edge in face.EdgeLoops.SelectMany(l => l))
                    {
                        if (found.TryGetValue(edge.Id, out Edge first))
                            first.SetFaces(first.GetFace(0), face);
                        else
                        {
                            edge.SetFaces(face, null);
                            found[edge.Id] = edge;
                            edges.Add(edge);
                        }
                    }
                return edges;
            }
        }
        public FaceArray Faces { get; }
        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = Points().ToList();
            if (points.Count == 0)
                return new BoundingBoxXYZ();
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            double length = a.DistanceTo(b);
            var hits = new List<double>();
            foreach (var face in Faces)
                if (face.Intersect(curve, out var results) != SetComparisonResult.Disjoint)
                    hits.AddRange(results.Select(r => r.XYZPoint.DistanceTo(a) / length));
            hits = hits.OrderBy(t => t).Aggregate(new List<double>(), (list, t) => { if (list.Count == 0 || t - list.Last() > 1e-9) list.Add(t); return list; });
            var segments = new List<Curve>();
            for (int i = 0; i + 1 < hits.Count; i += 2)
                segments.Add(Line.CreateBound(a + (b - a) * hits[i], a + (b - a) * hits[i + 1]));
            return new SolidCurveIntersection(curve, segments);
        }
        private IEnumerable<XYZ> Points() => Faces.SelectMany(f => f.GetEdgesAsCurveLoops()).SelectMany(l => l).Select(c => c.GetEndPoint(0));
        /// <summary>Stand-in only: the vertical prisms the solid is made of, when it is made of them (booleans need them).</summary>
        internal PrismCells Prisms { get; set; }
        public double SurfaceArea => Faces.Sum(f => f.Area);
        public double Volume
        {
            get
            {
                if (Prisms != null)
                    return Prisms.Volume;
                double volume = 0;
                foreach (var loop in Faces.SelectMany(f => f.GetEdgesAsCurveLoops()))
                {
                    var p = loop.Select(c => c.GetEndPoint(0)).ToList();
                    XYZ area = XYZ.Zero;
                    for (int i = 0; i < p.Count; i++)
                        area += p[i].CrossProduct(p[(i + 1) % p.Count]);
                    volume += p[0].DotProduct(area) / 6;
                }
                return volume;
            }
        }
    }
}

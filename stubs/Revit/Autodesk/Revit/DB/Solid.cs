// Stand-in for the host (Revit API): a solid held as its planar faces; volume, centroid and box are computed from them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
        private readonly List<PlanarFace> _faces;

        public Solid(IEnumerable<PlanarFace> faces)
        {
            _faces = faces.ToList();
        }

        public XYZ ComputeCentroid()
        {
            // Sums signed tetrahedra from the origin over a fan of each face.
            double volume = 0, x = 0, y = 0, z = 0;
            foreach (var face in _faces)
            {
                var p = face.Vertices;
                for (int i = 1; i < p.Count - 1; i++)
                {
                    double v = p[0].DotProduct(p[i].CrossProduct(p[i + 1])) / 6;
                    volume += v;
                    var c = (p[0] + p[i] + p[i + 1]) / 4;
                    x += c.X * v; y += c.Y * v; z += c.Z * v;
                }
            }
            return Math.Abs(volume) < 1e-12 ? XYZ.Zero : new XYZ(x / volume, y / volume, z / volume);
        }

        /// <summary>Stand-in only: a box solid between two corners.</summary>
        public static Solid CreateBox(XYZ min, XYZ max) => CreateExtrusion(new List<XYZ> { new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }, max.Z - min.Z);

        /// <summary>Stand-in only: extrudes a counter-clockwise polygon upwards by a height.</summary>
        public static Solid CreateExtrusion(IList<XYZ> polygon, double height)
        {
            var up = new XYZ(0, 0, height);
            var faces = new List<PlanarFace> { new PlanarFace(polygon.Reverse().ToList()), new PlanarFace(polygon.Select(p => p + up).ToList()) };
            for (int i = 0; i < polygon.Count; i++)
            {
                var a = polygon[i];
                var b = polygon[(i + 1) % polygon.Count];
                faces.Add(new PlanarFace(new List<XYZ> { a, b, b + up, a + up }));
            }
            return new Solid(faces);
        }

        public EdgeArray Edges
        {
            get
            {
                var edges = new EdgeArray();
                foreach (var face in _faces)
                    foreach (EdgeArray loop in face.EdgeLoops)
                        foreach (Edge edge in loop)
                            edges.Append(edge);
                return edges;
            }
        }

        public FaceArray Faces
        {
            get
            {
                var faces = new FaceArray();
                foreach (var face in _faces)
                    faces.Append(face);
                return faces;
            }
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = _faces.SelectMany(f => f.Vertices).ToList();
            if (points.Count == 0)
                return new BoundingBoxXYZ();
            return new BoundingBoxXYZ { Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)), Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)) };
        }

        public double SurfaceArea => _faces.Sum(f => f.Area);

        public double Volume => Math.Abs(_faces.Sum(f => Enumerable.Range(1, Math.Max(0, f.Vertices.Count - 2)).Sum(i => f.Vertices[0].DotProduct(f.Vertices[i].CrossProduct(f.Vertices[i + 1])) / 6)));
    }
}

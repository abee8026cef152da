// Stand-in for CGALDotNet (not served by NuGet): a closed triangle mesh; its volume is computed for real.
using CGALDotNetGeometry.Numerics;

namespace CGALDotNet.Polyhedra
{
    public class Polyhedron3<K>
    {
        private readonly Point3d[] _points;
        private readonly int[] _triangles;

        public Polyhedron3(Point3d[] points, int[] triangles)
        {
            _points = points;
            _triangles = triangles;
        }

        /// <summary>The signed volume enclosed by the triangles (divergence theorem).</summary>
        public double FindVolume()
        {
            double volume = 0;
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                Point3d a = _points[_triangles[i]], b = _points[_triangles[i + 1]], c = _points[_triangles[i + 2]];
                volume += (a.x * (b.y * c.z - b.z * c.y) - a.y * (b.x * c.z - b.z * c.x) + a.z * (b.x * c.y - b.y * c.x)) / 6;
            }
            return volume;
        }
    }
}

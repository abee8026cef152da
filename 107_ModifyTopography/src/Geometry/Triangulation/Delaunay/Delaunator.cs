using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Models;
using Autodesk.Revit.DB;

namespace ModifyTopography.Geometry.Triangulation.Delaunay
{
    /// <summary>
    /// Delaunay triangulation of points in plan (their Z is carried along). Triangles are held as
    /// point index triples, counter-clockwise in plan; triangle t is Triangles[3t..3t+2].
    /// Built by incremental insertion (Bowyer-Watson) inside a super triangle that is dropped at
    /// the end.
    /// </summary>
    public class Delaunator
    {
        public IPoint[] Points { get; }
        public int[] Triangles { get; }

        public Delaunator(IEnumerable<XYZ> points)
        {
            Points = points.Select(p => (IPoint)new PointD(p.X, p.Y, p.Z)).ToArray();
            Triangles = Triangulate(Points);
        }

        public IEnumerable<ITriangle> GetTriangles()
        {
            for (int t = 0; t < Triangles.Length / 3; t++)
                yield return new Triangle(t, PointsOfTriangle(t).Select(i => Points[i]).ToList());
        }

        public IEnumerable<int> PointsOfTriangle(int t)
        {
            yield return Triangles[3 * t];
            yield return Triangles[3 * t + 1];
            yield return Triangles[3 * t + 2];
        }

        private static int[] Triangulate(IPoint[] points)
        {
            int n = points.Length;
            if (n < 3)
                return new int[0];

            double minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
            double maxX = points.Max(p => p.X), maxY = points.Max(p => p.Y);
            double size = Math.Max(maxX - minX, maxY - minY) * 20 + 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;

            // Plan coordinates, with the super triangle's corners at n, n+1, n+2.
            var xs = points.Select(p => p.X).Concat(new[] { midX - size, midX, midX + size }).ToArray();
            var ys = points.Select(p => p.Y).Concat(new[] { midY - size, midY + size, midY - size }).ToArray();

            var triangles = new List<int[]> { Ccw(n, n + 1, n + 2, xs, ys) };
            for (int i = 0; i < n; i++)
            {
                var bad = triangles.Where(t => InCircumcircle(t, i, xs, ys)).ToList();
                var edges = new List<(int, int)>();
                foreach (var t in bad)
                    for (int e = 0; e < 3; e++)
                    {
                        int a = t[e], b = t[(e + 1) % 3];
                        int shared = edges.FindIndex(x => x.Item1 == b && x.Item2 == a);
                        if (shared >= 0) edges.RemoveAt(shared);
                        else edges.Add((a, b));
                    }
                triangles.RemoveAll(bad.Contains);
                foreach (var (a, b) in edges)
                    triangles.Add(Ccw(a, b, i, xs, ys));
            }

            return triangles.Where(t => t.All(v => v < n) && Math.Abs(Orient(t[0], t[1], t[2], xs, ys)) > 1e-12)
                .SelectMany(t => t).ToArray();
        }

        private static double Orient(int a, int b, int c, double[] xs, double[] ys) =>
            (xs[b] - xs[a]) * (ys[c] - ys[a]) - (ys[b] - ys[a]) * (xs[c] - xs[a]);

        private static int[] Ccw(int a, int b, int c, double[] xs, double[] ys) =>
            Orient(a, b, c, xs, ys) >= 0 ? new[] { a, b, c } : new[] { a, c, b };

        private static bool InCircumcircle(int[] t, int p, double[] xs, double[] ys)
        {
            double ax = xs[t[0]] - xs[p], ay = ys[t[0]] - ys[p];
            double bx = xs[t[1]] - xs[p], by = ys[t[1]] - ys[p];
            double cx = xs[t[2]] - xs[p], cy = ys[t[2]] - ys[p];
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by)
                       - (bx * bx + by * by) * (ax * cy - cx * ay)
                       + (cx * cx + cy * cy) * (ax * by - bx * ay);
            return det > 0;
        }
    }
}

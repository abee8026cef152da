/*
 * Thins out mesh data by dropping vertices or boundary vertices whose surrounding triangles all
 * face the same way. It works on either a Revit vertex list with its clTriangle list or a g3
 * DMesh3. The vertex-list version asks ShouldRemoveTriangle, which uses RadianToDegree, to compare
 * every triangle around a vertex against the first one's normal. The DMesh3 version compares the
 * normals g3 reports for each boundary vertex's triangles.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GetOverlappingTopographyTriangles.Geometry
{
    public static class SimlifyMesh
    {
        /// <summary>
        /// Returns false as soon as one checked triangle's normal is more than x degrees from b.
        /// Indices 1 to Count-1 are checked, so with one triangle or none it always returns
        /// true.
        /// </summary>
        private static bool ShouldRemoveTriangle(List<clTriangle> a, XYZ b, double x)
        { 
            for (int i = 1; i < a.Count; i++)
            {
                // Each curve's start point is a triangle corner, so the first three start points
                // define the triangle's plane.
                List<XYZ> curTri = (from e in a[i].listCurve select e.GetEndPoint(0)).ToList();
                Plane plane = Plane.CreateByThreePoints(curTri[0], curTri[1], curTri[2]);
                // AngleTo gives 0 to π, so a flipped normal reads near 180 degrees and counts as
                // out of tolerance.
                var angle = RadianToDegree(b.AngleTo(plane.Normal));
                if (angle > x)
                { 
                    return false;
                }
            }
            return true;
        }

        private static double RadianToDegree(double angle)
        {
            // Example: π/2 gives 180 * 1.5708 / 3.1416 = 90.
            return (180.0 * angle / Math.PI);
        }

        public static void SimlifyVertices(List<XYZ> vertices, List<clTriangle> triangles, double normalTolerance = 2.0)
        {
            // Walks backwards so that RemoveAt(i) only shifts entries already visited.
            for (int i = vertices.Count - 1; i >= 0; i--)
            {
                try
                {
                    // A triangle contains the vertex when any curve start point is almost equal to
                    // it.
                    var containingTriangles = (from e in triangles
                                               where e.listCurve.Select(c => c.GetEndPoint(0)).Any(p => p.IsAlmostEqualTo(vertices[i]))
                                               select e).ToList();

                    // A vertex touched by one triangle or none is kept.
                    if (containingTriangles.Count <= 1)
                        continue;

                    var n = (from e in containingTriangles.First().listCurve select e.GetEndPoint(0)).ToList();
                    var plane = Plane.CreateByThreePoints(n[0], n[1], n[2]);

                    // Only the vertex list shrinks; the triangles list is left as it was.
                    if (ShouldRemoveTriangle(containingTriangles, plane.Normal, normalTolerance))
                    {
                        vertices.RemoveAt(i);
                    }
                }
                catch
                {
                    // Any exception while testing a vertex keeps that vertex and moves on.
                    continue;
                }
            }
        }

        public static void Simplify(g3.DMesh3 mesh, double normalTolerance)
        {
            if (normalTolerance.Equals(0))
                return;

            // Boundary positions are collected into a list first, so removing vertices does not
            // disturb the set being looped over.
            var vertu = mesh.VertexIndices().Where(x => mesh.IsBoundaryVertex(x)).Select(x => mesh.GetVertex(x)).ToList();
            foreach (Vector3d v in vertu)
            {
                // Maps each stored position back to a vertex id by exact equality.
                var vertex = mesh.VertexIndices().FirstOrDefault(x => mesh.GetVertex(x) == v);
                var vertexTri = new List<int>();
                mesh.GetVtxTriangles(vertex, vertexTri, true);
                var allNormals = vertexTri.Select(t => mesh.GetTriNormal(t))
                                          .Select(normal => normal.ToXYZ()).ToList();

                // Normals equal or exactly opposite to the first one count as coplanar, so a
                // vertex on a flat boundary is removed.
                bool shouldRemove = allNormals.All(f => f.IsAlmostEqualTo(allNormals[0]) ||
                f.IsAlmostEqualTo(-allNormals[0]));
                if (shouldRemove)
                    mesh.RemoveVertex(vertex, true, false);
            }
        }
    }
}

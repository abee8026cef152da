// Stand-in for geometry3Sharp (g3): cuts the Target mesh along its intersection with CutMesh. Target edges that pass
// through a cut triangle are split at the crossing point, and target triangles that a cut edge passes through are poked
// there (or, where it passes through a target edge, that edge is split), so the intersection line runs along target
// vertices and edges.
using System;
using System.Collections.Generic;
using System.Linq;

namespace g3
{
    public class MeshMeshCut
    {
        public DMesh3 Target;
        public DMesh3 CutMesh;
        public double VertexSnapTol = 0.00001;

        /// <summary>Repeats the splits and pokes (at most four passes) while they add vertices: a poke may leave the cut
        /// crossing an edge that the pass before did not have.</summary>
        public void Compute()
        {
            for (int pass = 0; pass < 4; pass++)
            {
                int before = Target.VertexIndices().Count();
                ComputePass();
                if (Target.VertexIndices().Count() == before)
                    break;
            }
        }

        private void ComputePass()
        {
            var cutTris = CutMesh.TriangleIndices().Select(tid => (Tri(CutMesh, tid), CutMesh.GetTriBounds(tid))).ToList();

            // 1. target edges crossing cut triangles: split, nearest crossing first along each edge
            foreach (Index4i edge in Target.Edges())
            {
                Vector3d a = Target.GetVertex(edge.a), b = Target.GetVertex(edge.b);
                var box = AxisAlignedBox3d.Empty;
                box.Contain(a);
                box.Contain(b);
                var ts = new List<double>();
                foreach (var (tri, triBox) in cutTris)
                {
                    if (!triBox.Intersects(box))
                        continue;
                    double? t = SegmentTriangle(a, b, tri[0], tri[1], tri[2]);
                    double len = (b - a).Length;
                    if (t.HasValue && t.Value * len > VertexSnapTol && (1 - t.Value) * len > VertexSnapTol && !ts.Any(o => Math.Abs(o - t.Value) * len < VertexSnapTol))
                        ts.Add(t.Value);
                }
                int from = edge.a;
                foreach (double t in ts.OrderBy(x => x))
                {
                    // The remaining edge runs from 'from' to edge.b; its parameter is rescaled to that span.
                    Vector3d p = a + t * (b - a);
                    from = Target.SplitEdge(from, edge.b, p);
                }
            }

            // 2. cut edges passing through target triangles: poke at the crossing point
            var cutEdges = CutMesh.Edges().Select(e => (CutMesh.GetVertex(e.a), CutMesh.GetVertex(e.b))).ToList();
            foreach (var (p0, p1) in cutEdges)
            {
                foreach (int tid in Target.TriangleIndices().ToList())
                {
                    Vector3d[] tri = Tri(Target, tid);
                    double? t = SegmentTriangle(p0, p1, tri[0], tri[1], tri[2]);
                    if (!t.HasValue)
                        continue;
                    Vector3d p = p0 + t.Value * (p1 - p0);
                    if (tri.Any(v => v.Distance(p) < VertexSnapTol))
                        continue;
                    Vector3d bary = Barycentric(p, tri[0], tri[1], tri[2]);
                    if (bary.x > 1e-9 && bary.y > 1e-9 && bary.z > 1e-9)
                        Target.PokeTriangle(tid, bary, out _);
                    else
                    {
                        // On an edge: the edge opposite the corner of zero weight is split there.
                        Index3i t3 = Target.GetTriangle(tid);
                        if (bary.x <= 1e-9 && bary.y > 1e-9 && bary.z > 1e-9) Target.SplitEdge(t3.b, t3.c, p);
                        else if (bary.y <= 1e-9 && bary.x > 1e-9 && bary.z > 1e-9) Target.SplitEdge(t3.c, t3.a, p);
                        else if (bary.z <= 1e-9 && bary.x > 1e-9 && bary.y > 1e-9) Target.SplitEdge(t3.a, t3.b, p);
                    }
                }
            }
        }

        private static Vector3d[] Tri(DMesh3 mesh, int tid)
        {
            Index3i t = mesh.GetTriangle(tid);
            return new[] { mesh.GetVertex(t.a), mesh.GetVertex(t.b), mesh.GetVertex(t.c) };
        }

        /// <summary>The parameter (0..1) at which segment a-b passes through the triangle, or null (parallel or missing it).</summary>
        private static double? SegmentTriangle(Vector3d a, Vector3d b, Vector3d v0, Vector3d v1, Vector3d v2)
        {
            Vector3d dir = b - a, e1 = v1 - v0, e2 = v2 - v0;
            Vector3d h = dir.Cross(e2);
            double det = e1.Dot(h);
            if (Math.Abs(det) < 1e-12)
                return null;
            Vector3d s = a - v0;
            double u = s.Dot(h) / det;
            if (u < 0 || u > 1)
                return null;
            Vector3d q = s.Cross(e1);
            double v = dir.Dot(q) / det;
            if (v < 0 || u + v > 1)
                return null;
            double t = e2.Dot(q) / det;
            return t >= 0 && t <= 1 ? t : (double?)null;
        }

        private static Vector3d Barycentric(Vector3d p, Vector3d a, Vector3d b, Vector3d c)
        {
            Vector3d v0 = b - a, v1 = c - a, v2 = p - a;
            double d00 = v0.Dot(v0), d01 = v0.Dot(v1), d11 = v1.Dot(v1), d20 = v2.Dot(v0), d21 = v2.Dot(v1);
            double denom = d00 * d11 - d01 * d01;
            double v = (d11 * d20 - d01 * d21) / denom, w = (d00 * d21 - d01 * d20) / denom;
            return new Vector3d(1 - v - w, v, w);
        }
    }
}

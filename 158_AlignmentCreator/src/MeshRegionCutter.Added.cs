using System;
using System.Collections.Generic;
using g3;
using RTree;

internal sealed partial class MeshRegionCutter
{
	private sealed partial class TriangleTreeContext
	{
		/// <summary>
		/// Finds where the outline segment crosses the edges of the triangles its box meets and keeps,
		/// per triangle, the first crossing that is not one of its corners (as barycentric weights, the
		/// form PokeTriangle takes). A crossing on an edge pokes a sliver that MeshCleanup removes.
		/// </summary>
		public void ProcessSegment(ValueTuple<Segment2d, Rectangle> item)
		{
			Segment2d segment = item.Item1;
			foreach (ValueTuple<int, Segment2d[]> triangle in TriangleTree.Intersects(item.Item2))
			{
				Segment2d[] edges = triangle.Item2;
				foreach (Segment2d edge in edges)
				{
					Vector2d? hit = Intersect(segment, edge, Context.Tolerance);
					if (!hit.HasValue) continue;
					ValueTuple<double, double, double, bool> weights = Context.Owner.ComputeBarycentric(edges[0].P0, edges[1].P0, edges[2].P0, hit.Value, Context.Tolerance);
					int inner = (weights.Item1 > Context.Tolerance ? 1 : 0) + (weights.Item2 > Context.Tolerance ? 1 : 0) + (weights.Item3 > Context.Tolerance ? 1 : 0);
					if (weights.Item4 && inner >= 2)
					{
						Context.PokedPoints.TryAdd(triangle.Item1, new Vector3d(weights.Item1, weights.Item2, weights.Item3));
						break;
					}
				}
			}
		}

		private static Vector2d? Intersect(Segment2d s, Segment2d e, double tolerance)
		{
			Vector2d r = s.P1 - s.P0, q = e.P1 - e.P0;
			double denom = r.Cross(q);
			if (Math.Abs(denom) < tolerance) return null;
			Vector2d d = e.P0 - s.P0;
			double t = d.Cross(q) / denom, u = d.Cross(r) / denom;
			if (t < 0 || t > 1 || u < 0 || u > 1) return null;
			return s.P0 + t * r;
		}
	}
}

/*
 * Marks the triangles of a DMesh3 that lie inside a 2D polygon in plan (XY) and returns them as a
 * g3 RegionOperator. BuildRegion cleans the polygon and extrudes it into a vertical prism through
 * the mesh's full height. It cuts the prism's outline into the mesh with MeshMeshCut and may poke
 * extra vertices where polygon segments cross triangles. It then sorts each triangle into
 * InsideTriangles or OutsideTriangles by whether its centroid lies in the polygon. The mesh is
 * edited in place, so the constructor works on a copy unless useOriginal is set.
 */
using DirectShapeGeometry = AlignmentCreator.GeometryConverter; // 068's GeometryConverter (the tool's static geometry conversions), the same class
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlignmentCreator.Geometry;
using g3;
using RTree;

internal sealed partial class MeshRegionCutter
{
	private g3.DMesh3 mesh;

	public g3.RegionOperator Region;

	public System.Collections.Generic.HashSet<int> InsideTriangles = new System.Collections.Generic.HashSet<int>();

	public System.Collections.Generic.HashSet<int> OutsideTriangles = new System.Collections.Generic.HashSet<int>();

	public MeshRegionCutter(g3.DMesh3 sourceMesh, bool useOriginal = false)
	{
		bool c = useOriginal;
		if (c)
		{
			mesh = sourceMesh;
		}
		else
		{
			mesh = new g3.DMesh3(sourceMesh);
		}
	}

	public g3.RegionOperator BuildRegion(g3.Polygon2d polygon, bool pokeIntersections)
	{
		DMesh3.PokeTriangleInfo val = default(DMesh3.PokeTriangleInfo);
		try
		{
			if (mesh == null || polygon == null)
			{
				return null;
			}
			polygon = PreparePolygon(polygon, pokeIntersections);
			AxisAlignedBox3d bounds = mesh.GetBounds();
			// The prism reaches GeometryOffset below and above the mesh's bounds so the cut passes
			// fully through it.
			double min = bounds.Min.z - GeometrySettings.GeometryOffset;
			double max = bounds.Max.z + GeometrySettings.GeometryOffset;
			DMesh3 val2 = BuildPrism(polygon, min, max);
			if (val2 == null)
			{
				return null;
			}
			try
			{
				MeshMeshCut val3 = new MeshMeshCut();
				val3.CutMesh = new DMesh3(val2);
				val3.Target = mesh;
				val3.Compute();
			}
			catch (Exception)
			{
			}
			if (pokeIntersections)
			{
				PokeContext obj = new PokeContext
				{
					Owner = this,
					Tolerance = 1E-06,
					PokedPoints = new ConcurrentDictionary<int, Vector3d>()
				};
				List<ValueTuple<Segment2d, Rectangle>> list = polygon.SegmentItr().Select((Segment2d s) => new ValueTuple<Segment2d, Rectangle>(s, new Rectangle((float)Math.Min(s.P0.x, s.P1.x), (float)Math.Min(s.P0.y, s.P1.y), (float)Math.Max(s.P0.x, s.P1.x), (float)Math.Max(s.P0.y, s.P1.y), 0f, 0f))).ToList();
				// At most two poke passes run; the second runs only if the first recorded pokes,
				// which the Count check sees because PokedPoints is shared and cleared only after
				// it. The triangle R-tree is rebuilt each pass because poking changes the
				// triangles.
				for (int i = 0; i < 2; i++)
				{
					try
					{
						TriangleTreeContext treeContext = new TriangleTreeContext
						{
							Context = obj
						};
						if (i > 0 && treeContext.Context.PokedPoints.Count.Equals(0))
						{
							break;
						}
						treeContext.Context.PokedPoints?.Clear();
						treeContext.TriangleTree = new RTree.RTree<ValueTuple<int, Segment2d[]>>();
						foreach (int item in mesh.TriangleIndices())
						{
							AxisAlignedBox3d triBounds = mesh.GetTriBounds(item);
							Rectangle bounds2 = new Rectangle((float)triBounds.Min.x, (float)triBounds.Min.y, (float)triBounds.Max.x, (float)triBounds.Max.y, 0f, 0f);
							Index3i triangle = mesh.GetTriangle(item);
							Vector2d a2 = DirectShapeGeometry.ToVector2d(mesh.GetVertex(triangle.a));
							Vector2d b2 = DirectShapeGeometry.ToVector2d(mesh.GetVertex(triangle.b));
							Vector2d c = DirectShapeGeometry.ToVector2d(mesh.GetVertex(triangle.c));
							Segment2d[] value = new Segment2d[3]
							{
								new Segment2d(a2, b2),
								new Segment2d(b2, c),
								new Segment2d(c, a2)
							};
							treeContext.TriangleTree.Add(bounds2, new ValueTuple<int, Segment2d[]>(item, value));
						}
						// Segments are processed in parallel, so pokes are gathered in a
						// ConcurrentDictionary keyed by triangle id, holding at most one point per
						// triangle per pass; the mesh is changed only afterwards, on this thread.
						Parallel.ForEach(list, treeContext.ProcessSegment);
						foreach (KeyValuePair<int, Vector3d> item2 in treeContext.Context.PokedPoints)
						{
							mesh?.PokeTriangle(item2.Key, item2.Value, out val);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			MeshCleanup.Apply(mesh, null);
			InsideTriangles = new HashSet<int>();
			foreach (int item3 in mesh.TriangleIndices())
			{
				// Only the centroid projected to XY is tested, so a triangle straddling the
				// boundary falls wholly on one side.
				Vector2d point = DirectShapeGeometry.ToVector2d(mesh.GetTriCentroid(item3));
				if (polygon.Contains(point))
				{
					InsideTriangles.Add(item3);
				}
				else
				{
					OutsideTriangles.Add(item3);
				}
			}
			// A polygon covering no triangle yields null rather than an empty region.
			if (!InsideTriangles.Any())
			{
				return null;
			}
			Region = new RegionOperator(mesh, InsideTriangles, null);
			return Region;
		}
		catch (Exception)
		{
		}
		return null;
	}

	private Polygon2d PreparePolygon(Polygon2d polygon, bool keepDetail)
	{
		try
		{
			// A repeated closing vertex is dropped, fewer than three vertices gives null, and
			// clockwise input is reversed so the polygon is counterclockwise before its points are
			// rounded to GeometrySettings.RoundValue.
			if (polygon.Vertices.FirstOrDefault().Equals(polygon.Vertices.LastOrDefault()))
			{
				polygon.RemoveVertex(polygon.VertexCount - 1);
			}
			if (polygon.VertexCount < 3)
			{
				return null;
			}
			if (polygon.IsClockwise)
			{
				polygon.Reverse();
			}
			List<Vector2d> vertices = DirectShapeGeometry.RoundPoints(polygon.Vertices, GeometrySettings.RoundValue);
			polygon = new Polygon2d(vertices);
			// Simplification runs only when intersections are not poked, since BuildRegion passes
			// pokeIntersections as keepDetail.
			if (!keepDetail)
			{
				polygon.Simplify(0.0001, 0.01, true);
			}
		}
		catch (Exception)
		{
		}
		return polygon;
	}

	/// <summary>
	/// Builds only side walls, with no caps: each polygon vertex gives a bottom and a top vertex,
	/// each edge two triangles, and (j + 1) % num closes the loop. A square gives 8 vertices and 8
	/// triangles, its last edge joining vertex 3 to vertex 0.
	/// </summary>
	private DMesh3 BuildPrism(Polygon2d polygon, double bottom, double top)
	{
		int num = polygon.VertexCount;
		DMesh3 val = new DMesh3(true, false, false, false);
		int[] array = new int[num];
		int[] array2 = new int[num];
		for (int i = 0; i < num; i++)
		{
			Vector2d val2 = polygon[i];
			array[i] = val.AppendVertex(new Vector3d(val2.x, val2.y, bottom));
			array2[i] = val.AppendVertex(new Vector3d(val2.x, val2.y, top));
		}
		for (int j = 0; j < num; j++)
		{
			int num2 = (j + 1) % num;
			val.AppendTriangle(array[j], array[num2], array2[j]);
			val.AppendTriangle(array2[j], array[num2], array2[num2]);
		}
		return val;
	}

	/// <summary>
	/// Polygons that are null or have fewer than three vertices are skipped; the rest are appended
	/// into one mesh.
	/// </summary>
	public DMesh3 BuildPrisms(IEnumerable<Polygon2d> polygons, double bottom, double top)
	{
		DMesh3 val = new DMesh3(true, false, false, false);
		MeshEditor val2 = new MeshEditor(val);
		foreach (Polygon2d item in polygons)
		{
			if (item != null && item.VertexCount >= 3)
			{
				DMesh3 prism = BuildPrism(item, bottom, top);
				val2.AppendMesh(prism);
			}
		}
		return val;
	}

	/// <summary>
	/// Returns the weights of point against v0, v1 and v2 plus a success flag, or zeros and false
	/// when the determinant is below tolerance. For v0 (0,0), v1 (1,0), v2 (0,1) and point
	/// (0.25,0.25), the determinant is 1 and the weights are 0.5, 0.25 and 0.25.
	/// </summary>
	private ValueTuple<double, double, double, bool> ComputeBarycentric(Vector2d v0, Vector2d v1, Vector2d v2, Vector2d point, double tolerance)
	{
		double num = (v1.y - v2.y) * (v0.x - v2.x) + (v2.x - v1.x) * (v0.y - v2.y);
		if (Math.Abs(num) < tolerance)
		{
			return new ValueTuple<double, double, double, bool>(0.0, 0.0, 0.0, false);
		}
		double item = ((v1.y - v2.y) * (point.x - v2.x) + (v2.x - v1.x) * (point.y - v2.y)) / num;
		double item2 = ((v2.y - v0.y) * (point.x - v2.x) + (v0.x - v2.x) * (point.y - v2.y)) / num;
		double item3 = 1.0 - item - item2;
		return new ValueTuple<double, double, double, bool>(item, item2, item3, true);
	}

	private sealed partial class TriangleTreeContext
	{
		public RTree.RTree<ValueTuple<int, Segment2d[]>> TriangleTree;

		public PokeContext Context;
	}

	private sealed class PokeContext
	{
		public double Tolerance;

		public ConcurrentDictionary<int, Vector3d> PokedPoints;

		public MeshRegionCutter Owner;
	}
}

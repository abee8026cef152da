/*
 * Turns a topography surface's mesh into its outline, given as lists of Revit lines. The first
 * Mesh in the surface geometry is split into three edges per triangle. Edges shared by two
 * triangles are discarded, which leaves only border edges. The rest become point pairs that are
 * chained into polylines by matching endpoints within 0.01, using an R-tree for lookup. Segments
 * shorter than the configured minimum length are dropped, and polylines left empty are dropped
 * too. A surface without a mesh yields an empty list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConfiguratorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// Класс отвечает за получение границ топоповерхности.
internal sealed partial class 
	TopographyBorderAnalyser : 
	ITopoBordersAnalyser
{
	private readonly 
		ISegmentBuilder 
		segmentBuilder;
	private readonly 
		IToleranceSettings 
		toleranceSettings;

	// Конструктор
	public TopographyBorderAnalyser(ISegmentBuilder segmentBuilder, IToleranceSettings toleranceSettings)
	{
		this.segmentBuilder = segmentBuilder;
		this.toleranceSettings = toleranceSettings;
	}

	// Метод получает линии по краям топоповерхности.
	public IList<List<Line>> 
		GetBorders(
		TopographySurface 
		topo)
	{
		var 
			mesh 
			= 
			GetMesh
				(
				topo
				);

		if (mesh == null)
		{
			return
				new List<List<Line>>();
		}

		var 
			edges 
			= 
			GetEdges
				(
				mesh
				);

		var 
			borderEdges 
			= 
			GetBorderEdges
				(
				edges
				);

		var 
			polylinesVertices
			=
			GetVertexPairs
				(
				borderEdges
				);

		return 
			GetPolylines
				(
				polylinesVertices
				)
				.Select(vs => CreateLines(vs))
				.Where(l => l.Count > 0)
				.ToList();
	}

	private IList<List<(XYZ, XYZ)>> 
		GetPolylines(
		IList<(XYZ, XYZ)> 
		borderEdges)
	{
		return
			this.ChainBorderEdges(
				borderEdges);
	}

	private IList<(XYZ, XYZ)> 
		GetVertexPairs(
		IList<MeshEdge> 
		edges)
	{
		return
			edges
				.Select(
					edge => 
						edge.ToVertexPair())
				.ToList();
	}

	private List<Line> 
		CreateLines(
		List<(XYZ,XYZ)> 
		polylineVertices)
	{
		// A segment shorter than the minimum becomes null and is filtered out, so a polyline can
		// lose segments and become empty.
		return
			polylineVertices
				.Select(
					pv =>
						pv.Item1.DistanceTo(pv.Item2)
						<
						this.toleranceSettings.GetMinSegmentLength()
					?
					null
					:
					Line.CreateBound(pv.Item1, pv.Item2))
				.Where(l => l != null)
				.ToList();
	}

	private IList<MeshEdge> 
		GetBorderEdges(
		IList<MeshEdge> 
		edges)
	{
		// MeshEdge equality ignores vertex order, so an edge shared by two triangles forms a group
		// of two and is dropped. For example, triangles (0,1,2) and (2,1,3) both produce edge
		// {1,2}, and only the four outer edges remain.
		return
			edges
				.GroupBy(
					edge => 
						edge)
				.Where(
					group => 
						group.Count() == 1)
				.SelectMany(
					group => 
						group)
				.ToList();
	}

	private IList<MeshEdge> 
		GetEdges(
		Mesh 
		mesh)
	{
		return
			Enumerable
				.Range(0, mesh.NumTriangles)
				.Select(
					i => 
						mesh.get_Triangle(i))
				.SelectMany(
					triangle => 
						GetTriangleEdges(triangle))
				.ToList();
	}

	private IEnumerable<MeshEdge> 
		GetTriangleEdges(
		MeshTriangle 
		triangle)
	{
		return
			Enumerable
				.Range(0, 3)
				.Select(
					i => 
						new MeshEdge(triangle, i));
	}

	private Mesh 
		GetMesh(
		TopographySurface 
		topo)
	{
		return
			topo
				.get_Geometry(new Options())
				.FirstOrDefault(
					geometryObject => 
						geometryObject is Mesh)
				as Mesh;
	}

	/// <summary>
	/// Grows one polyline at a time from an arbitrary unused edge. First it looks for an unused
	/// edge touching the polyline's end point and appends it, reversed if needed. Otherwise it
	/// looks at the start point and prepends an edge the same way. For example, with A=(p0,p1) and
	/// B=(p2,p1), from p1 edge B matches by its end and is appended as (p1,p2). When neither end
	/// finds a match, the polyline is closed off and a new one starts.
	/// </summary>
	private IList<List<(XYZ, XYZ)>> 
		ChainBorderEdges(
		IList<(XYZ, XYZ)>
		borderEdges)
	{
		HashSet<(XYZ, XYZ)>
			borderEdgesSet 
			=
			new HashSet<(XYZ, XYZ)>(borderEdges);

		List<(XYZ, XYZ)>
			polyline
			=
			new List<(XYZ, XYZ)>();

		List<List<(XYZ, XYZ)>>
			result
			=
			new List<List<(XYZ, XYZ)>>();

		// borderEdges must not be empty, because First throws otherwise.
		polyline
			.Add(
				borderEdgesSet
					.First());

		borderEdgesSet
			.Remove(
				polyline
					.First());

		// The tree holds all edges, used ones included, so each query is filtered through
		// borderEdgesSet to keep only unused edges.
		RTree<(XYZ, XYZ)> 
			returnsList 
			= 
			this.BuildEdgesTree(
		borderEdges.ToList(), 0.1);

		while(borderEdgesSet.Count > 0)
		{
			var 
				searchPoint 
				= 
				polyline.Last().Item2;

			var
				searchRectangle
				=
				ServiceLocator.GetGeometryHelper().GetBoundingRectangle(
					new List<XYZ>
					{
						searchPoint
					});

			var
				searchResult
				=
				returnsList
					.Intersects(searchRectangle)
					.Where(
						borderEdgesSet
							.Contains)
					.ToList();

			var
				searchResultNext
				=
				searchResult
					.FirstOrDefault(
					p => 
					p.Item1.DistanceTo(searchPoint) < 0.01);

			// A default tuple has a null Item1, which marks "no match".
			if (searchResultNext.Item1 != null)
			{
				polyline.Add(searchResultNext);
				borderEdgesSet.Remove(searchResultNext);

				continue;
			}

			searchResultNext 
				= 
				searchResult
					.FirstOrDefault(
						p => 
							p.Item2.DistanceTo(searchPoint) < 0.01);

			if (searchResultNext.Item1 != null)
			{
				polyline.Add((searchResultNext.Item2, searchResultNext.Item1));
				borderEdgesSet.Remove(searchResultNext);

				continue;
			}

			// The end point found nothing, so the search switches to the polyline's first point,
			// and matching edges are inserted at the front.
			searchPoint = polyline.First().Item1;
			searchRectangle 
				= 
				ServiceLocator.GetGeometryHelper().GetBoundingRectangle(
					new List<XYZ>
					{
						searchPoint
					});

			searchResult 
				= 
				returnsList
					.Intersects(
						searchRectangle)
					.Where(
						borderEdgesSet
							.Contains)
					.ToList();

			searchResultNext 
				= 
				searchResult
					.FirstOrDefault(
						p => 
							p.Item2.DistanceTo(searchPoint) 
							<
							0.01);

			if (searchResultNext.Item1 != null)
			{
				polyline.Insert(0, searchResultNext);
				borderEdgesSet.Remove(searchResultNext);

				continue;
			}

			searchResultNext 
				= 
				searchResult
					.FirstOrDefault(
						p => 
							p.Item1.DistanceTo(searchPoint) 
							< 
							0.01);

			if (searchResultNext.Item1 != null)
			{
				polyline.Insert(0, (searchResultNext.Item2, searchResultNext.Item1));
				borderEdgesSet.Remove(searchResultNext);

				continue;
			}

			// No edge continues either end, so this polyline is complete. A new polyline starts
			// from any remaining edge.
			result.Add(polyline);
			polyline = new List<(XYZ, XYZ)>();

			var 
				searchEntry 
				= 
				borderEdgesSet
					.First();

			polyline.Add(searchEntry);
			borderEdgesSet.Remove(searchEntry);
		}

		// The last polyline is added here because the loop ends as soon as the set is empty.
		result.Add(polyline);
		result 
			= 
			result
				.Select(
					l => 
						l
							.ToList())
							.ToList();

		return
			result;
	}

	private RTree<(XYZ,XYZ)>
		BuildEdgesTree(
			IList<(XYZ,XYZ)> 
			xyzsList, 
			double 
			accuracy)
	{
		var 
			returnValue 
			= new RTree<(XYZ,XYZ)>();

		foreach(var borderEdge in xyzsList)
		{
			var 
				searchRectangle 
				= 
				ServiceLocator.GetGeometryHelper().GetBoundingRectangle(
					new List<XYZ>
					{
						borderEdge.Item1,
						borderEdge.Item2
					});

			returnValue
				.Add(
					searchRectangle, 
					borderEdge);
		}

		return
			returnValue;
	}

	private sealed partial class MeshEdge
	{
		private readonly 
			IList<XYZ> 
			vertices;

		private readonly 
			IList<uint> 
			indices;

		public MeshEdge(
			MeshTriangle 
			triangle, 
			int 
			index)
		{
			// Index 2 wraps to 0, so the triangle's edges are (0,1), (1,2) and (2,0).
			var 
				nextIndex 
				= index == 2 ? 0 : index + 1;

			this.vertices 
				= GetVertices(triangle, index, nextIndex);
			this.indices 
				= GetIndices(triangle, index, nextIndex);
		}

		public override bool Equals(object obj)
		{
			var 
				other 
				= obj as MeshEdge;

			if (other == null)
			{
				return 
					false;
			}

			// Checks only that every index of this edge appears in the other one, so (a,b) equals
			// (b,a).
			return
				this.indices
					.All(
						index => 
							other.indices.Contains(index));
		}

		public override int GetHashCode()
		{
			// XOR is order-independent, which keeps the hash consistent with Equals. For example,
			// indices 3 and 5 give 6 in either order.
			return
				(int)this.indices
					.Aggregate(
						(first, second) => 
							first ^ second);
		}
	}
}

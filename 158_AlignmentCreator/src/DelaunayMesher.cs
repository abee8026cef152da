/*
 * Builds a constrained Delaunay triangulation over the regions a RegionBuilder derives from an
 * ItemFilter. Triangulate resets all state, seeds a super triangle around the bounds, then inserts
 * edge endpoints, constraint edges and split points. Each point insertion walks to its triangle
 * with LocatePoint and splits it into three, or splits an edge and its two triangles into four.
 * The split pushes the new outer edges onto pendingEdges, and LegalizeEdges drains that stack with
 * flips. Triangles are then tagged by region, optionally refined by area and shape, and Compact
 * drops the three super vertices so that the remaining indices shift down by three.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using Edge2 = OrderedIndexPair; // 068's OrderedIndexPair (an undirected pair of point indices), the same edge
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// 约束德劳内三角剖分：逐点插入、翻边合法化、插入约束边，并可按面积进一步细分
/// </summary>
internal sealed partial class DelaunayMesher
{

	#region 字段

	/// <summary>
	/// Holds the inserted input and intersection points for duplicate lookups. Entry i of the
	/// quadtree pairs with points[i + 3], so every point added here must also be appended to points
	/// in the same order. It is created by Triangulate, which must run before InsertConstraintEdge.
	/// </summary>
	private QuadtreeIndex pointIndex;

	/// <summary>
	/// Orient2DFiltered gives the side of a point relative to a directed edge. LocatePoint treats a
	/// positive value as "outside across this edge", and FindOppositeTriangle counts non-positive
	/// values as "on the inner side".
	/// </summary>
	private readonly RobustPredicates predicates = new RobustPredicates();

	/// <summary>
	/// Until Compact runs, entries 0 to 2 are the super triangle's corners, and triangles refer to
	/// points by index in this list.
	/// </summary>
	private readonly List<HomogeneousPoint> points = new List<HomogeneousPoint>();

	/// <summary>
	/// Edge i of a triangle runs from VertexIndices[i] to VertexIndices[NextIndex[i]].
	/// EdgeIndices[i] is the neighbor across that edge, or -1 on the hull, and EdgeFlags[i] marks
	/// it as a constraint. Splits reuse a triangle's slot and append new ones, so existing indices
	/// stay valid during insertion.
	/// </summary>
	private readonly List<TriangleTopology> triangles = new List<TriangleTopology>();

	/// <summary>
	/// Records the triangles visited by the latest LegalizeEdges call, and is cleared at its start.
	/// RefineToArea rescans these after each insertion.
	/// </summary>
	private readonly List<int> touchedTriangles = new List<int>();

	/// <summary>
	/// Each entry holds a triangle index in Row and an edge index in Column. Splits and flips push
	/// entries here, and LegalizeEdges pops them until the stack is empty.
	/// </summary>
	private readonly Stack<GridIndex> pendingEdges = new Stack<GridIndex>();

	#endregion

	#region 方法
	/// <summary>
	/// 打印三角剖分结果的基本信息
	/// </summary>
	public void PrintStatistics()
	{
		// These sentinels survive only if there are no triangles. In that case both averages below
		// become 0/0, which is NaN for double.
		double minArea = double.MaxValue;
		double maxArea = double.MinValue;
		double averageArea = 0.0;
		double minAngle = double.MaxValue;
		double maxAngle = double.MinValue;
		double averageAngle = 0.0;
		foreach (TriangleTopology triangle in GetTriangles())
		{
			double area = triangle.Area;
			averageArea += area;
			for (int corner = 0; corner < 3; corner++)
			{
				// The corners are taken cyclically, so for corner 0 the previous vertex is index 2
				// and the next is index 1. The angle is measured at the current vertex.
				HomogeneousPoint previous = GetPoints()[triangle.VertexIndices[(corner + 2) % 3]];
				HomogeneousPoint current = GetPoints()[triangle.VertexIndices[corner]];
				HomogeneousPoint next = GetPoints()[triangle.VertexIndices[(corner + 1) % 3]];
				// The ×180/π factor converts the angle from radians to degrees.
				double angle = ComputeAngle(previous, current, next) * 180.0 / Math.PI;
				if (minAngle > angle)
				{
					minAngle = angle;
				}
				if (maxAngle < angle)
				{
					maxAngle = angle;
				}
				averageAngle += angle;
			}
			if (minArea > area)
			{
				minArea = area;
			}
			if (maxArea < area)
			{
				maxArea = area;
			}
		}
		averageArea /= GetTriangles().Count;
		// Each triangle adds three angles, so the sum is divided by three times the triangle
		// count.
		averageAngle /= 3 * GetTriangles().Count;
		Console.WriteLine();
		Console.WriteLine(ResourceStrings.rg(102800451) + GetTriangles().Count);
		Console.WriteLine(ResourceStrings.rg(102800429) + GetPoints().Count);
		Console.WriteLine(ResourceStrings.rg(102800447) + minArea);
		Console.WriteLine(ResourceStrings.rg(102800398) + maxArea);
		Console.WriteLine(ResourceStrings.rg(102800409) + averageArea);
		Console.WriteLine();
		Console.WriteLine(ResourceStrings.rg(102800872) + minAngle);
		Console.WriteLine(ResourceStrings.rg(102800888) + maxAngle);
		Console.WriteLine(ResourceStrings.rg(102800840) + averageAngle);
	}
	/// <summary>
	/// 执行三角剖分计算
	/// </summary>
	/// <param name="filter">剖分区域与细分参数</param>
	public DelaunayMesher Triangulate(ItemFilter filter)
	{
		// Clearing every collection lets the same mesher run Triangulate again from scratch.
		this.points.Clear();
		this.triangles.Clear();
		this.touchedTriangles.Clear();
		this.pendingEdges.Clear();
		int startIndex;
		int endIndex;
		RegionBuilder builder = new RegionBuilder(filter, 1E-08);
		Bounds2D bounds = builder.GetResult();
		// The super triangle must exist before any insertion, because LocatePoint needs a triangle
		// that encloses every input point.
		this.CreateSuperTriangle(bounds);
		// The margin is the larger of 5 and 1% of the longer side. For example, bounds 2000 wide
		// and 500 high give a margin of 20.
		double margin = Math.Max(5.0, Math.Max(bounds.Width, bounds.Height) * 0.01);
		this.pointIndex = new QuadtreeIndex(bounds.Inflate(margin), 10, 8);
		// Edge2 is unordered, so A→B and B→A count as one constraint and are inserted only once.
		HashSet<Edge2> insertedEdges = new HashSet<Edge2>();
		foreach ((HomogeneousPoint start, HomogeneousPoint end) in builder.Edges)
		{
			// A hit within 1E-10 reuses the existing vertex. The quadtree index gets +3 added
			// because the three super vertices sit before it in points.
			startIndex = this.pointIndex.FirstHitIndex(start.X, start.Y, 1E-10);
			if (startIndex == -1)
			{
				startIndex = this.InsertPoint(this.pointIndex, start);
			}
			else
			{
				startIndex += 3;
			}
			endIndex = this.pointIndex.FirstHitIndex(end.X, end.Y, 1E-10);
			if (endIndex == -1)
			{
				endIndex = this.InsertPoint(this.pointIndex, end);
			}
			else
			{
				endIndex += 3;
			}
			Edge2 edge = new Edge2(startIndex, endIndex);
			// HashSet.Add returns false for a duplicate edge, which skips reinsertion.
			if (insertedEdges.Add(edge))
			{
				this.InsertConstraintEdge(edge);
			}
		}
		// Split points are added as plain vertices after all constraints, with no edges attached.
		foreach (HomogeneousPoint splitPoint in builder.GetSplitPoints())
		{
			this.InsertPoint(this.pointIndex, splitPoint);
		}
		// Tags are assigned only after every point is in place, so they describe the final
		// triangles that refinement and Compact inspect.
		this.AssignRegionTags(builder.GetRegions());
		// Refinement runs only when GetInvert() is true, and GetLimit() then serves as the area
		// cap.
		if (filter.GetInvert())
		{
			this.RefineToArea(filter.GetLimit());
		}
		this.Compact(filter.GetStrict(), filter.GetEnabled());
		return this;
	}
	public List<HomogeneousPoint> GetPoints()
	{
		return this.points;
	}
	public List<TriangleTopology> GetTriangles()
	{
		return this.triangles;
	}
	/// <summary>
	/// 按三角形质心所在的区域（位于外轮廓内且不在任一内孔中）设置三角形的区域标记
	/// </summary>
	/// <param name="regions">外轮廓及其内孔</param>
	private void AssignRegionTags(List<(Contour, Contour[])> regions)
	{
		for (int index = 0; index < this.triangles.Count; index++)
		{
			TriangleTopology triangle = this.triangles[index];
			// Tags are rebuilt from scratch. A degenerate triangle is left with no tags, so
			// NeedsRefinement and Compact treat it as outside every region.
			triangle.Tags.Clear();
			if (triangle.IsDegenerate)
			{
				continue;
			}
			HomogeneousPoint centroid = GetCentroid(triangle);
			centroid.Deconstruct(out var x, out var y);
			bool inHole;
			// A centroid can fall in several outer contours, so a triangle may collect more than
			// one Id, or none if it lies in no region or only inside holes.
			foreach ((Contour, Contour[]) region in regions)
			{
				Contour outer = region.Item1;
				if (region.Item1.ContainsPoint(x, y, 0.0))
				{
					// The hole flag is reset for each region, so a hole in one region does not
					// exclude the point from another.
					inHole = false;
					Contour[] holes = region.Item2;
					foreach (Contour hole in holes)
					{
						if (hole.ContainsPoint(x, y, 0.0))
						{
							inHole = true;
							break;
						}
					}
					if (!inHole)
					{
						triangle.Tags.Add(outer.Id);
					}
				}
			}
			// The updated triangle is stored back into its slot.
			this.triangles[index] = triangle;
		}
	}
	/// <summary>
	/// 获取指定三角形的质心点
	/// </summary>
	/// <param name="triangle">目标三角形</param>
	private HomogeneousPoint GetCentroid(TriangleTopology triangle)
	{
		// The result is the average of the three vertices, computed with the point type's + and /
		// operators.
		return (this.points[triangle.VertexIndices[0]] + this.points[triangle.VertexIndices[1]] + this.points[triangle.VertexIndices[2]]) / 3.0;
	}
	/// <summary>
	/// 检查从边的中点到点p的连线是否不与其他约束边相交
	/// </summary>
	/// <param name="constrainList">约束边集合</param>
	/// <param name="edge">当前边</param>
	/// <param name="p">目标点</param>
	private bool IsVisibleFrom(IEnumerable<Edge2> constrainList, Edge2 edge, HomogeneousPoint p)
	{
		// The sight line starts at the edge's midpoint. Any other constraint edge that crosses the
		// segment from there to p hides p from this edge.
		HomogeneousPoint midpoint = HomogeneousPoint.Midpoint(this.points[edge.First], this.points[edge.Second]);
		foreach (Edge2 other in constrainList)
		{
			// The edge itself is skipped, because the sight line always touches it at the
			// midpoint.
			if (!other.Equals(edge) && SegmentGeometry.TryIntersect(midpoint, p, this.points[other.First], this.points[other.Second], out var _))
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// 检查集合中是否有点位于以edge为直径的圆内
	/// </summary>
	/// <param name="edge">目标边</param>
	/// <param name="pList">待检查的点</param>
	private bool IsEncroached(Edge2 edge, List<HomogeneousPoint> pList)
	{
		var (start, end) = (edge.First, edge.Second);
		// The two-point Circumcircle is the circle with this edge as its diameter, which is what
		// the summary describes.
		Circumcircle circle = new Circumcircle(this.points[start], this.points[end]);
		foreach (HomogeneousPoint point in pList)
		{
			if (circle.ContainsPoint(point.X, point.Y))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// 通过迭代插入约束边中点和三角形外心细分三角网，直到三角形的面积与形状满足要求
	/// </summary>
	/// <param name="maxArea">三角形面积上限</param>
	/// <returns>新插入的点数</returns>
	public int RefineToArea(double maxArea)
	{
		int insertedCount = 0;
		Queue<Edge2> edgeQueue = new Queue<Edge2>();
		Queue<int> triangleQueue = new Queue<int>();
		HashSet<Edge2> constrainedEdges = new HashSet<Edge2>();
		// This first pass queues every triangle that already needs refinement and every constraint
		// edge that some point encroaches. constrainedEdges.Add returns false for the second
		// triangle sharing a constraint edge, so each edge is checked only once.
		for (int i = 0; i < this.triangles.Count; i++)
		{
			TriangleTopology triangle = this.triangles[i];
			if (this.NeedsRefinement(triangle, maxArea))
			{
				triangleQueue.Enqueue(i);
			}
			for (int j = 0; j < 3; j++)
			{
				if (!triangle.EdgeFlags[j])
				{
					continue;
				}
				int start = triangle.VertexIndices[j];
				int end = triangle.VertexIndices[TriangleTopology.NextIndex[j]];
				Edge2 edge = new Edge2(start, end);
				if (constrainedEdges.Add(edge) && this.IsEncroached(edge, this.points))
				{
					edgeQueue.Enqueue(edge);
				}
			}
		}
		// This is the side s of an equilateral triangle with area maxArea, from area = √3/4·s²,
		// then squared. For example, maxArea = √3/4 ≈ 0.433 gives s = 1 and a value of 1.
		double minLengthSquared = Math.Sqrt(4.0 * maxArea / Math.Sqrt(3.0));
		minLengthSquared *= minLengthSquared;
		while (edgeQueue.Count > 0 || triangleQueue.Count > 0)
		{
			// Encroached edges are always handled before any triangle.
			if (edgeQueue.Count > 0)
			{
				Edge2 edge = edgeQueue.Dequeue();
				var (start, end) = (edge.First, edge.Second);
				HomogeneousPoint startPoint = this.points[start];
				HomogeneousPoint endPoint = this.points[end];
				Circumcircle circle = new Circumcircle(startPoint, endPoint);
				// radiusSquared × 4 is the edge's squared length. Edges shorter than s are never
				// split, which bounds how far splitting can go. For example, with s = 1 an edge of
				// length 0.8 gives 0.64 < 1 and is skipped.
				if (circle.radiusSquared * 4.0 < minLengthSquared)
				{
					continue;
				}
				// The center of the diametral circle is the edge's midpoint.
				HomogeneousPoint midpoint = new HomogeneousPoint(circle.centerX, circle.centerY, 1.0, false);
				GridIndex location = this.FindEdgeBetween(start, end);
				// Column -1 means no triangle carries this edge. The state is dumped and the
				// method throws.
				if (location.Column == -1)
				{
					this.DumpState();
					throw new Exception(string.Format(ResourceStrings.rg(102800856), start, end));
				}
				// Passing the edge index splits both triangles beside the edge. SplitEdgeWithPoint
				// copies the constraint flag onto both halves.
				int inserted = this.InsertPointAt(midpoint, location.Row, location.Column);
				insertedCount++;
				Edge2 firstHalf = new Edge2(start, inserted);
				Edge2 secondHalf = new Edge2(inserted, end);
				// The set swaps the split edge for its two halves, so later encroachment and
				// visibility tests see the current constraints.
				constrainedEdges.Remove(edge);
				constrainedEdges.Add(firstHalf);
				constrainedEdges.Add(secondHalf);
				if (this.IsVisibleFrom(constrainedEdges, firstHalf, midpoint) && this.IsEncroached(firstHalf, this.points))
				{
					edgeQueue.Enqueue(firstHalf);
				}
				if (this.IsVisibleFrom(constrainedEdges, secondHalf, midpoint) && this.IsEncroached(secondHalf, this.points))
				{
					edgeQueue.Enqueue(secondHalf);
				}
				// Duplicate queue entries are harmless, because each dequeued triangle is
				// re-tested before use.
				foreach (int touched in this.touchedTriangles)
				{
					if (this.NeedsRefinement(this.triangles[touched], maxArea))
					{
						triangleQueue.Enqueue(touched);
					}
				}
			}
			else
			{
				int triangleIndex = triangleQueue.Dequeue();
				TriangleTopology triangle = this.triangles[triangleIndex];
				// The slot may have been reshaped by flips or splits since it was queued, so it is
				// re-tested here.
				if (!this.NeedsRefinement(triangle, maxArea))
				{
					continue;
				}
				HomogeneousPoint center = new HomogeneousPoint(triangle.Mesh.centerX, triangle.Mesh.centerY, 1.0, false);
				bool encroaches = false;
				// If the circumcenter lies in a visible constraint edge's diametral circle, those
				// edges are split instead. The triangle comes back only if that split touches it
				// and it still needs refinement.
				foreach (Edge2 edge in constrainedEdges)
				{
					Circumcircle circle = new Circumcircle(this.points[edge.First], this.points[edge.Second]);
					if (circle.ContainsPoint(center.X, center.Y) && this.IsVisibleFrom(constrainedEdges, edge, center))
					{
						edgeQueue.Enqueue(edge);
						encroaches = true;
					}
				}
				if (encroaches)
				{
					continue;
				}
				(int located, int edgeIndex) = this.LocatePoint(center, 1E-12, -1);
				// A located index of -1 means the walk left the hull. An untagged landing triangle
				// lies outside every region, so the circumcenter is not inserted in either case.
				if (located == -1 || this.triangles[located].Tags.Count == 0)
				{
					continue;
				}
				this.InsertPointAt(center, located, edgeIndex);
				insertedCount++;
				foreach (int touched in this.touchedTriangles)
				{
					if (this.NeedsRefinement(this.triangles[touched], maxArea))
					{
						triangleQueue.Enqueue(touched);
					}
				}
			}
		}
		return insertedCount;
	}
	/// <summary>
	/// 判断三角形是否需要被进一步划分
	/// </summary>
	/// <param name="tri">目标三角形</param>
	/// <param name="maxArea">面积上限</param>
	public bool NeedsRefinement(TriangleTopology tri, double maxArea)
	{
		// Degenerate or untagged triangles are never refined.
		if (tri.IsDegenerate || tri.Tags.Count == 0)
		{
			return false;
		}
		if (tri.Area > maxArea)
		{
			return true;
		}
		HomogeneousPoint p0 = this.points[tri.VertexIndices[0]];
		HomogeneousPoint p1 = this.points[tri.VertexIndices[1]];
		HomogeneousPoint p2 = this.points[tri.VertexIndices[2]];
		double length0 = HomogeneousPoint.SquaredLength(p0 - p1);
		double length1 = HomogeneousPoint.SquaredLength(p1 - p2);
		double length2 = HomogeneousPoint.SquaredLength(p2 - p0);
		double shortest = Math.Min(length0, Math.Min(length1, length2));
		// The squared ratio test means circumradius / shortest edge > √2. Since R/l = 1/(2 sin θ)
		// for the smallest angle θ, this flags angles below about 20.7°. An equilateral triangle
		// with side 1 gives 1/3 ÷ 1 = 0.33, so it is not flagged.
		return tri.Mesh.radiusSquared / shortest > 2.0;
	}
	/// <summary>
	/// 寻找包含点p的三角形，插入点p并局部重划分
	/// </summary>
	/// <param name="index">已插入点的空间索引</param>
	/// <param name="p">待插入的点</param>
	/// <returns>新插入点在点列表中的下标；点已存在时返回-1</returns>
	private int InsertPoint(QuadtreeIndex index, HomogeneousPoint p)
	{
		// A point already present within 1E-12 is not inserted, and -1 is returned in place of an
		// index.
		if (index.HasHit(p.X, p.Y, 1E-12))
		{
			return -1;
		}
		// The quadtree entry is added just before InsertPointAt appends to points, which keeps the
		// +3 pairing used in Triangulate.
		index.AddPoint(p.X, p.Y);
		var (triIndex, edgeIndex) = this.LocatePoint(p, 1E-12, -1);
		return this.InsertPointAt(p, triIndex, edgeIndex);
	}
	/// <summary>
	/// 在已知所在三角形（及所在边）的情况下插入点并合法化
	/// </summary>
	/// <param name="p">待插入的点</param>
	/// <param name="triIndex">所在三角形的下标</param>
	/// <param name="edgeIndex">点所在边的序号，不在边上时为-1</param>
	private int InsertPointAt(HomogeneousPoint p, int triIndex, int edgeIndex)
	{
		// The new point's index is the list count taken before the append.
		int newIndex = this.points.Count;
		this.points.Add(p);
		// Edge -1 splits one triangle into three. Any other value splits the edge and both
		// triangles beside it into four.
		if (edgeIndex == -1)
		{
			this.SplitTriangle(triIndex, newIndex);
		}
		else
		{
			this.SplitEdgeWithPoint(triIndex, edgeIndex, newIndex);
		}
		// Both split methods push their outer edges, and legalizing here restores the Delaunay
		// property before the index is returned.
		this.LegalizeEdges();
		return newIndex;
	}
	/// <summary>
	/// 创建包含全部范围的超级三角形
	/// </summary>
	/// <param name="bb">点集范围</param>
	private void CreateSuperTriangle(Bounds2D bb)
	{
		// For bounds 0..10 on both axes, size is 10 and the center is (5,5). The corners are then
		// (-15,-15), (5,25) and (25,-15), which enclose the box with room to spare.
		double size = Math.Max(bb.MaxX - bb.MinX, bb.MaxY - bb.MinY);
		double centerX = (bb.MaxX + bb.MinX) * 0.5;
		double centerY = (bb.MaxY + bb.MinY) * 0.5;
		double scale = 2.0;
		HomogeneousPoint p0 = new HomogeneousPoint(centerX - scale * size, centerY - scale * size, 1.0, false);
		HomogeneousPoint p1 = new HomogeneousPoint(centerX, centerY + scale * size, 1.0, false);
		HomogeneousPoint p2 = new HomogeneousPoint(centerX + scale * size, centerY - scale * size, 1.0, false);
		this.points.Add(p0);
		this.points.Add(p1);
		this.points.Add(p2);
		Circumcircle circle = new Circumcircle(p0, p1, p2);
		double area = TriangleArea(p0, p1, p2);
		// All three neighbors are -1 and no edge is a constraint, so this triangle is the whole
		// initial hull.
		this.triangles.Add(new TriangleTopology(circle, area, 0, 1, 2, -1, -1, -1, false, false, false, null));
	}
	/// <summary>
	/// 移除超级三角形的顶点及无效三角形，并重建顶点下标与邻接关系
	/// </summary>
	/// <param name="triangleOnly">为true时保留没有区域标记的三角形</param>
	/// <param name="firstOnly">为true时不移除任何顶点和三角形</param>
	public void Compact(bool triangleOnly, bool firstOnly)
	{
		int keptCount = 0;
		if (!firstOnly)
		{
			// This drops the super triangle's three corners, which is why kept vertex indices are
			// reduced by 3 below.
			this.points.RemoveRange(0, 3);
		}
		Dictionary<int, int> indexMap = new Dictionary<int, int>();
		for (int i = 0; i < this.triangles.Count; i++)
		{
			TriangleTopology triangle = this.triangles[i];
			bool remove = false;
			if (!firstOnly)
			{
				// Degenerate triangles are dropped, and untagged triangles are dropped too unless
				// triangleOnly is true. When firstOnly is true, nothing is dropped.
				remove = triangle.IsDegenerate || (!triangleOnly && triangle.Tags.Count == 0);
			}
			if (!remove)
			{
				// Kept triangles are packed toward the front in place, and indexMap records each
				// old index's new slot.
				this.triangles[keptCount] = triangle;
				indexMap[i] = keptCount++;
				continue;
			}
			// A removed triangle's neighbors lose their link to it, so no kept triangle points at
			// a discarded slot.
			for (int j = 0; j < 3; j++)
			{
				int neighborIndex = triangle.EdgeIndices[j];
				if (neighborIndex == -1)
				{
					continue;
				}
				TriangleTopology neighbor = this.triangles[neighborIndex];
				int start = triangle.VertexIndices[j];
				int end = triangle.VertexIndices[TriangleTopology.NextIndex[j]];
				// Adjacent triangles traverse their shared edge in opposite directions, so the
				// neighbor is searched for end→start.
				int sharedEdge = neighbor.IndexOfEdge(end, start);
				if (sharedEdge != -1)
				{
					neighbor.EdgeIndices[sharedEdge] = -1;
					this.triangles[neighborIndex] = neighbor;
				}
			}
		}
		if (keptCount < this.triangles.Count)
		{
			this.triangles.RemoveRange(keptCount, this.triangles.Count - keptCount);
		}
		for (int k = 0; k < this.triangles.Count; k++)
		{
			TriangleTopology triangle = this.triangles[k];
			for (int l = 0; l < 3; l++)
			{
				if (!firstOnly)
				{
					// After the three super vertices are removed, every vertex index shifts down
					// by 3. For example, vertex 5 becomes 2.
					triangle.VertexIndices[l] -= 3;
				}
				int oldNeighbor = triangle.EdgeIndices[l];
				// Neighbors that were removed have no entry in indexMap and become -1.
				triangle.EdgeIndices[l] = (indexMap.TryGetValue(oldNeighbor, out var newNeighbor) ? newNeighbor : (-1));
			}
			this.triangles[k] = triangle;
		}
	}
	/// <summary>
	/// 在两个三角形的公共边上插入点，将两个三角形划分为四个
	/// </summary>
	/// <param name="index">三角形下标</param>
	/// <param name="edge">公共边在该三角形中的序号</param>
	/// <param name="pointIndex">新点的下标</param>
	public void SplitEdgeWithPoint(int index, int edge, int pointIndex)
	{
		int first = index;
		TriangleTopology triangle = this.triangles[first];
		// The edge must have a neighbor. A hull edge gives -1 here, and the lookup below would
		// fail.
		int second = triangle.EdgeIndices[edge];
		TriangleTopology opposite = this.triangles[second];
		int third = this.triangles.Count;
		int fourth = third + 1;
		int next = TriangleTopology.NextIndex[edge];
		int prev = TriangleTopology.PrevIndex[edge];
		// The shared edge runs v2→v0 in this triangle and v1 is its apex. The opposite triangle
		// holds the same edge as v0→v2, with apex v3.
		int v0 = triangle.VertexIndices[next];
		int v1 = triangle.VertexIndices[prev];
		int v2 = triangle.VertexIndices[edge];
		int oppositeEdge = opposite.IndexOfEdge(v0, v2);
		int oppositeNext = TriangleTopology.NextIndex[oppositeEdge];
		int oppositePrev = TriangleTopology.PrevIndex[oppositeEdge];
		int v3 = opposite.VertexIndices[oppositePrev];
		HomogeneousPoint p0 = this.points[v0];
		HomogeneousPoint p1 = this.points[v1];
		HomogeneousPoint p2 = this.points[v2];
		HomogeneousPoint p3 = this.points[v3];
		HomogeneousPoint p = this.points[pointIndex];
		// A constraint flag on the split edge is copied to the two new pieces that lie along it.
		// These are first's p→v0 edge and second's v2→p edge on this side, and the matching edges
		// of the opposite pair.
		bool oppoConstrain = triangle.EdgeFlags[edge];
		double firstArea = TriangleArea(p0, p1, p);
		this.triangles[first] = new TriangleTopology(new Circumcircle(p0, p1, p), firstArea, v0, v1, pointIndex, triangle.EdgeIndices[next], second, fourth, triangle.EdgeFlags[next], false, oppoConstrain, triangle.Tags);
		// The second area is found by subtracting from the old triangle's area rather than
		// recomputed. The same is done for the fourth.
		double secondArea = triangle.Area - firstArea;
		this.triangles[second] = new TriangleTopology(new Circumcircle(p1, p2, p), secondArea, v1, v2, pointIndex, triangle.EdgeIndices[prev], third, first, triangle.EdgeFlags[prev], oppoConstrain, false, triangle.Tags);
		double thirdArea = TriangleArea(p2, p3, p);
		this.triangles.Add(new TriangleTopology(new Circumcircle(p2, p3, p), thirdArea, v2, v3, pointIndex, opposite.EdgeIndices[oppositeNext], fourth, second, opposite.EdgeFlags[oppositeNext], false, oppoConstrain, opposite.Tags));
		double fourthArea = opposite.Area - thirdArea;
		this.triangles.Add(new TriangleTopology(new Circumcircle(p3, p0, p), fourthArea, v3, v0, pointIndex, opposite.EdgeIndices[oppositePrev], first, third, opposite.EdgeFlags[oppositePrev], oppoConstrain, false, opposite.Tags));
		int[] created = new int[4] { first, second, third, fourth };
		foreach (int triIndex in created)
		{
			// Edges 1 and 2 of each new triangle touch p and are linked within the four, so only
			// the outer edge 0 needs its neighbor's back-link and a legality check.
			this.UpdateNeighborLink(triIndex, 0);
			this.pendingEdges.Push(new GridIndex(triIndex, 0));
		}
	}
	/// <summary>
	/// 连接三角形内部的点与三角形的三个顶点，将三角形划分为三个
	/// </summary>
	/// <param name="index">三角形下标</param>
	/// <param name="pointIndex">新点的下标</param>
	public void SplitTriangle(int index, int pointIndex)
	{
		// p must lie strictly inside this triangle. Points on an edge go through
		// SplitEdgeWithPoint instead.
		TriangleTopology triangle = this.triangles[index];
		int second = this.triangles.Count;
		int third = second + 1;
		int v0 = triangle.VertexIndices[0];
		int v1 = triangle.VertexIndices[1];
		int v2 = triangle.VertexIndices[2];
		HomogeneousPoint p0 = this.points[v0];
		HomogeneousPoint p1 = this.points[v1];
		HomogeneousPoint p2 = this.points[v2];
		HomogeneousPoint p = this.points[pointIndex];
		double firstArea = TriangleArea(p0, p1, p);
		// Each new triangle keeps one original edge as edge 0, with its neighbor and flag. Edges 1
		// and 2 are the unconstrained spokes to p.
		this.triangles[index] = new TriangleTopology(new Circumcircle(p0, p1, p), firstArea, v0, v1, pointIndex, triangle.EdgeIndices[0], second, third, triangle.EdgeFlags[0], false, false, triangle.Tags);
		double secondArea = TriangleArea(p1, p2, p);
		this.triangles.Add(new TriangleTopology(new Circumcircle(p1, p2, p), secondArea, v1, v2, pointIndex, triangle.EdgeIndices[1], third, index, triangle.EdgeFlags[1], false, false, triangle.Tags));
		double thirdArea = triangle.Area - firstArea - secondArea;
		this.triangles.Add(new TriangleTopology(new Circumcircle(p2, p0, p), thirdArea, v2, v0, pointIndex, triangle.EdgeIndices[2], index, second, triangle.EdgeFlags[2], false, false, triangle.Tags));
		int[] created = new int[3] { index, second, third };
		foreach (int triIndex in created)
		{
			this.UpdateNeighborLink(triIndex, 0);
			this.pendingEdges.Push(new GridIndex(triIndex, 0));
		}
	}
	/// <summary>
	/// 判断某边两侧三角形的四个顶点是否满足翻边条件
	/// </summary>
	/// <param name="triIndex">三角形下标</param>
	/// <param name="edge">边在该三角形中的序号</param>
	public bool IsDelaunayEdge(int triIndex, int edge)
	{
		// The two triangles form a quadrilateral with corners v0, v1, v2, v3 in cyclic order. The
		// shared edge is v0–v2, and a flip would replace it with v1–v3. The four corners are
		// passed to SegmentsCross in that order.
		TriangleTopology triangle = this.triangles[triIndex];
		int oppositeIndex = triangle.EdgeIndices[edge];
		TriangleTopology opposite = this.triangles[oppositeIndex];
		int next = TriangleTopology.NextIndex[edge];
		int prev = TriangleTopology.PrevIndex[edge];
		int v0 = triangle.VertexIndices[next];
		int v1 = triangle.VertexIndices[prev];
		int v2 = triangle.VertexIndices[edge];
		int oppositeEdge = opposite.IndexOfEdge(v0, v2);
		int oppositePrev = TriangleTopology.PrevIndex[oppositeEdge];
		int v3 = opposite.VertexIndices[oppositePrev];
		HomogeneousPoint p0 = this.points[v0];
		HomogeneousPoint p1 = this.points[v1];
		HomogeneousPoint p2 = this.points[v2];
		HomogeneousPoint p3 = this.points[v3];
		return SegmentGeometry.SegmentsCross(p0, p1, p2, p3);
	}
	/// <summary>
	/// 翻转三角形的指定边
	/// </summary>
	/// <param name="tri1ind">三角形下标</param>
	/// <param name="edge">边在该三角形中的序号</param>
	public void FlipEdge(int tri1ind, int edge)
	{
		int first = tri1ind;
		TriangleTopology triangle = this.triangles[first];
		int second = triangle.EdgeIndices[edge];
		TriangleTopology opposite = this.triangles[second];
		int next = TriangleTopology.NextIndex[edge];
		int prev = TriangleTopology.PrevIndex[edge];
		// The shared edge is v2→v0 in the first triangle and v0→v2 in the second. v1 and v3 are
		// the apexes.
		int v0 = triangle.VertexIndices[next];
		int v1 = triangle.VertexIndices[prev];
		int v2 = triangle.VertexIndices[edge];
		int oppositeEdge = opposite.IndexOfEdge(v0, v2);
		int oppositeNext = TriangleTopology.NextIndex[oppositeEdge];
		int oppositePrev = TriangleTopology.PrevIndex[oppositeEdge];
		int v3 = opposite.VertexIndices[oppositePrev];
		HomogeneousPoint p0 = this.points[v0];
		HomogeneousPoint p1 = this.points[v1];
		HomogeneousPoint p2 = this.points[v2];
		HomogeneousPoint p3 = this.points[v3];
		// Both new triangles take a copy of the first triangle's tags, and the two share that one
		// list.
		List<int> constrainFlag = new List<int>(triangle.Tags);
		double firstArea = TriangleArea(p3, p1, p2);
		// Edge 0 of both new triangles is the new diagonal v3–v1. It links the pair to each other
		// and is never flagged here, which is why InsertConstraintEdge flags it afterwards when
		// needed.
		this.triangles[first] = new TriangleTopology(new Circumcircle(p3, p1, p2), firstArea, v3, v1, v2, second, triangle.EdgeIndices[prev], opposite.EdgeIndices[oppositeNext], false, triangle.EdgeFlags[prev], opposite.EdgeFlags[oppositeNext], constrainFlag);
		double secondArea = triangle.Area + opposite.Area - firstArea;
		this.triangles[second] = new TriangleTopology(new Circumcircle(p1, p3, p0), secondArea, v1, v3, v0, first, opposite.EdgeIndices[oppositePrev], triangle.EdgeIndices[next], false, opposite.EdgeFlags[oppositePrev], triangle.EdgeFlags[next], constrainFlag);
		this.UpdateNeighborLink(first, 1);
		this.UpdateNeighborLink(first, 2);
		this.UpdateNeighborLink(second, 1);
		this.UpdateNeighborLink(second, 2);
		// The pushed edges are the two outer edges that came from the opposite triangle. During
		// legalization these are the edges facing the point that was just inserted.
		this.pendingEdges.Push(new GridIndex(first, 2));
		this.pendingEdges.Push(new GridIndex(second, 1));
	}
	/// <summary>
	/// 判断相邻三角形的对顶点是否位于当前三角形的外接圆内且该边需要翻转
	/// </summary>
	/// <param name="tri1ind">三角形下标</param>
	/// <param name="index">边在该三角形中的序号</param>
	public bool IsPointInOppositeCircle(int tri1ind, int index)
	{
		int edge = index;
		TriangleTopology triangle = this.triangles[tri1ind];
		int oppositeIndex = triangle.EdgeIndices[edge];
		// Hull edges and constraint edges are never flipped.
		if (oppositeIndex == -1 || triangle.EdgeFlags[edge])
		{
			return false;
		}
		int v0 = triangle.VertexIndices[TriangleTopology.NextIndex[edge]];
		int v1 = triangle.VertexIndices[TriangleTopology.PrevIndex[edge]];
		int v2 = triangle.VertexIndices[edge];
		TriangleTopology opposite = this.triangles[oppositeIndex];
		int oppInd = opposite.IndexOfEdge(v0, v2);
		int v3 = opposite.VertexIndices[TriangleTopology.PrevIndex[oppInd]];
		HomogeneousPoint p = this.points[v3];
		// Flipping also requires v3 to lie inside this triangle's circumcircle, and SegmentsCross
		// to pass for the four quad corners.
		if (triangle.Mesh.ContainsPoint(p.X, p.Y))
		{
			return SegmentGeometry.SegmentsCross(this.points[v0], this.points[v1], this.points[v2], p);
		}
		return false;
	}
	/// <summary>
	/// 绕起点查找朝向终点方向的三角形
	/// </summary>
	/// <param name="tri1ind">起始三角形下标</param>
	/// <param name="d1">起点下标</param>
	/// <param name="d2">终点下标</param>
	public int FindOppositeTriangle(int tri1ind, int d1, int d2)
	{
		HomogeneousPoint target = this.points[d2];
		// This walks the triangles around vertex d1, starting from tri1ind.
		RingWalker walker = new RingWalker(this.triangles, tri1ind, d1);
		do
		{
			TriangleTopology triangle = this.triangles[walker.Current()];
			int count = 0;
			for (int i = 0; i < 3; i++)
			{
				int start = triangle.VertexIndices[i];
				int end = triangle.VertexIndices[TriangleTopology.NextIndex[i]];
				bool touchesStart = start == d1 || end == d1;
				// Only the two edges touching d1 are tested, each for whether the target lies on
				// its non-positive side.
				if (touchesStart && this.predicates.Orient2DFiltered(this.points[start], this.points[end], target, false) <= 0.0)
				{
					count++;
				}
			}
			// A count of 2 means the target lies within this triangle's wedge at d1. The segment
			// from d1 toward d2 leaves through this triangle.
			if (count == 2)
			{
				return walker.Current();
			}
		}
		while (walker.TryMoveNext());
		throw new Exception(ResourceStrings.rg(102800797));
	}
	private void DumpState()
	{
		// Compact shifts every vertex index, so this is used only right before an exception is
		// thrown.
		this.Compact(triangleOnly: false, firstOnly: false);
		Console.WriteLine(SurfaceReports.ToSurfaceReport(this, 1000, 10f, false, true, false));
	}
	/// <summary>
	/// 从指定三角形开始沿邻接关系查找包含点p的三角形；点位于某条边上时同时返回该边的序号
	/// </summary>
	/// <param name="p">目标点</param>
	/// <param name="tolerance">容差</param>
	/// <param name="startTriangle">起始三角形下标，-1表示从最后一个三角形开始</param>
	public (int, int) LocatePoint(HomogeneousPoint p, double tolerance, int startTriangle)
	{
		// The step cap of three times the triangle count stops an endless walk. Hitting it dumps
		// the state and throws.
		int maxSteps = this.triangles.Count * 3;
		int steps = 0;
		int current = ((startTriangle == -1) ? (this.triangles.Count - 1) : startTriangle);
		while (true)
		{
			if (steps++ > maxSteps)
			{
				this.DumpState();
				throw new Exception(ResourceStrings.rg(102800757));
			}
			// A neighbor of -1 means the walk stepped off the hull, and the method reports that no
			// triangle was found.
			if (current == -1)
			{
				return (-1, -1);
			}
			bool inside = true;
			TriangleTopology triangle = this.triangles[current];
			for (int i = 0; i < 3; i++)
			{
				HomogeneousPoint edgeStart = this.points[triangle.VertexIndices[i]];
				HomogeneousPoint edgeEnd = this.points[triangle.VertexIndices[TriangleTopology.NextIndex[i]]];
				// The walk steps into the neighbor across the first edge that has p on its outer
				// side.
				if (this.predicates.Orient2DFiltered(edgeStart, edgeEnd, p, false) > 0.0)
				{
					current = triangle.EdgeIndices[i];
					inside = false;
					break;
				}
			}
			if (!inside)
			{
				continue;
			}
			triangle = this.triangles[current];
			for (int j = 0; j < 3; j++)
			{
				HomogeneousPoint edgeStart = this.points[triangle.VertexIndices[j]];
				HomogeneousPoint edgeEnd = this.points[triangle.VertexIndices[TriangleTopology.NextIndex[j]]];
				// An on-edge hit returns that edge's index, so InsertPointAt splits both triangles
				// beside it rather than making a sliver.
				if (SegmentGeometry.IsNearSegment(edgeStart, edgeEnd, p, 1E-12))
				{
					return (current, j);
				}
			}
			return (current, -1);
		}
	}
	/// <summary>
	/// 设置某个三角形的邻接三角形的邻接关系
	/// </summary>
	/// <param name="triIndex">三角形下标</param>
	/// <param name="edge">边在该三角形中的序号</param>
	private void UpdateNeighborLink(int triIndex, int edge)
	{
		TriangleTopology triangle = this.triangles[triIndex];
		int neighborIndex = triangle.EdgeIndices[edge];
		if (neighborIndex != -1)
		{
			TriangleTopology neighbor = this.triangles[neighborIndex];
			int start = triangle.VertexIndices[edge];
			int end = triangle.VertexIndices[TriangleTopology.NextIndex[edge]];
			// The neighbor holds the shared edge in reverse order. If it is missing, the adjacency
			// is inconsistent and the method throws.
			int sharedEdge = neighbor.IndexOfEdge(end, start);
			if (sharedEdge == -1)
			{
				throw new Exception();
			}
			// This writes into the neighbor's EdgeIndices array through the local variable.
			neighbor.EdgeIndices[sharedEdge] = triIndex;
		}
	}
	private void MarkConstrained(int triIndex, int edge)
	{
		TriangleTopology triangle = this.triangles[triIndex];
		// The flag is set on both sides of the edge. A hull edge has no other side and throws.
		triangle.EdgeFlags[edge] = true;
		int neighborIndex = triangle.EdgeIndices[edge];
		if (neighborIndex == -1)
		{
			throw new InvalidOperationException(string.Format(ResourceStrings.rg(102800645), triIndex, edge));
		}
		TriangleTopology neighbor = this.triangles[neighborIndex];
		int start = triangle.VertexIndices[edge];
		int end = triangle.VertexIndices[TriangleTopology.NextIndex[edge]];
		neighbor.EdgeFlags[neighbor.IndexOfEdge(end, start)] = true;
	}
	/// <summary>
	/// 按照Delaunay三角网要求进行三角形处理
	/// </summary>
	public void LegalizeEdges()
	{
		this.touchedTriangles.Clear();
		while (this.pendingEdges.Count > 0)
		{
			GridIndex pending = this.pendingEdges.Pop();
			pending.Deconstruct(out var triIndex, out var edge);
			// Every popped triangle is recorded, as is each neighbor that gets flipped. This gives
			// RefineToArea the set of triangles that may have changed.
			this.touchedTriangles.Add(triIndex);
			if (this.IsPointInOppositeCircle(triIndex, edge))
			{
				int neighborIndex = this.triangles[triIndex].EdgeIndices[edge];
				this.touchedTriangles.Add(neighborIndex);
				// FlipEdge pushes two more edges, so the loop runs until no pending edge needs a
				// flip.
				this.FlipEdge(triIndex, edge);
			}
		}
	}
	/// <summary>
	/// 绕顶点查找包含指定边（任一方向）的三角形
	/// </summary>
	/// <param name="triInd">起始三角形下标</param>
	/// <param name="p0ind">边的起点下标</param>
	/// <param name="p1ind">边的终点下标</param>
	public GridIndex FindIncidentEdge(int triInd, int p0ind, int p1ind)
	{
		RingWalker walker = new RingWalker(this.triangles, triInd, p1ind);
		do
		{
			int current = walker.Current();
			TriangleTopology triangle = this.triangles[current];
			// Either direction matches here, unlike FindAnyEdge and the scan in FindEdgeBetween.
			int edgeIndex = triangle.IndexOfEdgeEitherWay(p0ind, p1ind);
			if (edgeIndex != -1)
			{
				return new GridIndex(current, edgeIndex);
			}
		}
		while (walker.TryMoveNext());
		// Column -1 signals that no triangle around the vertex carries the edge.
		return new GridIndex(triInd, -1);
	}
	/// <summary>
	/// 寻找包含指定边的三角形
	/// </summary>
	/// <param name="d0">边的起点下标</param>
	/// <param name="d1">边的终点下标</param>
	public GridIndex FindAnyEdge(int d0, int d1)
	{
		// This is a linear scan for the directed edge d0→d1, returning (-1,-1) if none is found.
		for (int i = 0; i < this.triangles.Count; i++)
		{
			int edgeIndex = this.triangles[i].IndexOfEdge(d0, d1);
			if (edgeIndex != -1)
			{
				return new GridIndex(i, edgeIndex);
			}
		}
		return new GridIndex(-1, -1);
	}
	/// <summary>
	/// 寻找包含有向边(d0, d1)的三角形；找不到时绕顶点查找任一方向的该边
	/// </summary>
	/// <param name="d0">边的起点下标</param>
	/// <param name="d1">边的终点下标</param>
	public GridIndex FindEdgeBetween(int d0, int d1)
	{
		int lastWithStart = -1;
		for (int i = 0; i < this.triangles.Count; i++)
		{
			TriangleTopology triangle = this.triangles[i];
			for (int j = 0; j < 3; j++)
			{
				if (triangle.VertexIndices[j] != d0)
				{
					continue;
				}
				if (triangle.VertexIndices[TriangleTopology.NextIndex[j]] == d1)
				{
					return new GridIndex(i, j);
				}
				lastWithStart = i;
				// A vertex appears at most once in a triangle, so the inner loop can stop. The
				// last triangle seen with d0 becomes the fallback start for the ring walk.
				break;
			}
		}
		return this.FindIncidentEdge(lastWithStart, d0, d1);
	}
	/// <summary>
	/// 向三角网中插入约束边，必要时翻边或在交点处插入新点
	/// </summary>
	/// <param name="edge">约束边</param>
	public void InsertConstraintEdge(Edge2 edge)
	{
		// A zero-length constraint is ignored.
		if (edge.First == edge.Second)
		{
			return;
		}
		GridIndex location = FindEdgeBetween(edge.First, edge.Second);
		// If the edge already exists, it is only flagged on both sides.
		if (location.Column != -1)
		{
			MarkConstrained(location.Row, location.Column);
			return;
		}
		HomogeneousPoint start = this.points[edge.First];
		HomogeneousPoint end = this.points[edge.Second];
		HashSet<int> visited = new HashSet<int>();
		Queue<int> queue = new Queue<int>();
		// The search starts from the triangle at edge.First whose wedge faces edge.Second, then
		// spreads breadth-first through neighbors.
		int firstTriangle = FindOppositeTriangle(location.Row, edge.First, edge.Second);
		queue.Enqueue(firstTriangle);
		visited.Add(firstTriangle);
		while (queue.Count > 0)
		{
			int triIndex = queue.Dequeue();
			TriangleTopology triangle = this.triangles[triIndex];
			for (int i = 0; i < 3; i++)
			{
				if (triangle.EdgeFlags[i])
				{
					continue;
				}
				int edgeStartIndex = triangle.VertexIndices[i];
				int edgeEndIndex = triangle.VertexIndices[TriangleTopology.NextIndex[i]];
				HomogeneousPoint edgeStart = this.points[edgeStartIndex];
				HomogeneousPoint edgeEnd = this.points[edgeEndIndex];
				// Only unconstrained edges crossed at a point not already in the quadtree count.
				// Crossings at existing vertices are passed over.
				if (SegmentGeometry.TryIntersect(start, end, edgeStart, edgeEnd, out var intersectionP) && !this.pointIndex.HasHit(intersectionP.X, intersectionP.Y, 1E-10))
				{
					// When SegmentsCross fails for this quad, the edge is not flipped. The
					// crossing point is inserted instead, and the constraint is inserted as two
					// halves through it.
					if (!this.IsDelaunayEdge(triIndex, i))
					{
						var (located, edgeIndex) = this.LocatePoint(intersectionP, 1E-12, -1);
						if (located == -1)
						{
							throw new Exception(ResourceStrings.rg(102801061));
						}
						// The quadtree entry is added before the point is appended to points,
						// which keeps the +3 pairing.
						this.pointIndex.AddPoint(intersectionP.X, intersectionP.Y);
						int inserted = this.InsertPointAt(intersectionP, located, edgeIndex);
						this.InsertConstraintEdge(new Edge2(edge.First, inserted));
						this.InsertConstraintEdge(new Edge2(inserted, edge.Second));
						return;
					}
					// After the flip, triIndex holds the new diagonal as its edge 0.
					this.FlipEdge(triIndex, i);
					// Only a new diagonal that is the constraint itself is flagged.
					if (this.triangles[triIndex].IndexOfEdge(edge.First, edge.Second) == 0 || this.triangles[triIndex].IndexOfEdge(edge.Second, edge.First) == 0)
					{
						this.MarkConstrained(triIndex, 0);
					}
					// Legalizing after the flip never undoes a flagged constraint, because
					// IsPointInOppositeCircle rejects those edges. The search then restarts from
					// the flipped triangle.
					this.LegalizeEdges();
					queue.Clear();
					visited.Clear();
					queue.Enqueue(triIndex);
					visited.Add(triIndex);
					break;
				}
			}
			// Reaching a triangle that has edge.Second as a vertex ends the search.
			if (triangle.IndexOfVertex(edge.Second) != -1)
			{
				return;
			}
			for (int j = 0; j < 3; j++)
			{
				int neighborIndex = triangle.EdgeIndices[j];
				if (neighborIndex != -1 && !visited.Contains(neighborIndex))
				{
					queue.Enqueue(neighborIndex);
					visited.Add(neighborIndex);
				}
			}
		}
	}
	#endregion

	#region 静态方法
	/// <summary>
	/// 判断三点是否为顺时针方向
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsClockwise(HomogeneousPoint p0, HomogeneousPoint p1, HomogeneousPoint p2)
	{
		// The points count as clockwise when SignedArea2 is negative.
		return HomogeneousPoint.SignedArea2(p0, p1, p2) < 0.0;
	}
	/// <summary>
	/// 三角形的面积 = abs(|p0p1 p0p2|) / 2
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static double TriangleArea(HomogeneousPoint p0, HomogeneousPoint p1, HomogeneousPoint p2)
	{
		// For (0,0), (2,0), (0,2), the doubled area has magnitude 4, giving an area of 2.
		return Math.Abs(HomogeneousPoint.SignedArea2(p0, p1, p2)) * 0.5;
	}
	#endregion

}

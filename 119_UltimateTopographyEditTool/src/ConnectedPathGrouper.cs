/*
 * Splits a list of segments into groups of connected segments. PairSegments builds an R-tree over
 * each segment's bounding rectangle. It keeps a set of segments not yet grouped and calls
 * CollectConnected until that set is empty. Each call starts from one remaining segment and walks
 * outward depth-first. It pushes neighbours whose bounds intersect, that pass the connection test
 * and that have not been visited, and removes them from the set, so a segment is placed in one
 * group only.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.StaticClasses.ContourPointProviderNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ConnectedPathGrouper : ISegmentPairer
{
	private readonly ISpatialIndexer spatialIndexer;

	private RTree<(XYZ, XYZ)> segmentTree;

	public ConnectedPathGrouper(ISpatialIndexer spatialIndexer)
	{
		this.spatialIndexer = spatialIndexer;
	}

	public List<List<(XYZ, XYZ)>> PairSegments(IList<(XYZ, XYZ)> segments)
	{
		List<List<(XYZ, XYZ)>> list = new List<List<(XYZ, XYZ)>>();
		// Empty input returns an empty list before any tree is built.
		if (!segments.Any())
		{
			return list;
		}
		// The tree is rebuilt on every call and kept in a field so CollectConnected can query it.
		segmentTree = BuildTree(segments);
		HashSet<(XYZ, XYZ)> hashSet = new HashSet<(XYZ, XYZ)>(segments);
		while (hashSet.Any())
		{
			List<(XYZ, XYZ)> item = CollectConnected(hashSet).ToList();
			list.Add(item);
		}
		return list;
	}

	private RTree<(XYZ, XYZ)> BuildTree(IList<(XYZ, XYZ)> segments)
	{
		RTree<(XYZ, XYZ)> rTree = new RTree<(XYZ, XYZ)>();
		foreach (var item in segments)
		{
			rTree.Add(spatialIndexer.CreateBounds(new List<XYZ> { item.Item1, item.Item2 }), item);
		}
		return rTree;
	}

	private IList<(XYZ, XYZ)> CollectConnected(HashSet<(XYZ, XYZ)> remaining)
	{
		VisitedHolder visitedHolder = new VisitedHolder();
		(XYZ, XYZ) item = remaining.First();
		remaining.Remove(item);
		visitedHolder.Visited = new HashSet<(XYZ, XYZ)>();
		Stack<(XYZ, XYZ)> stack = new Stack<(XYZ, XYZ)>();
		stack.Push(item);
		visitedHolder.Visited.Add(item);
		while (stack.Count > 0)
		{
			SegmentHolder segmentHolder = new SegmentHolder();
			segmentHolder.Segment = stack.Pop();
			visitedHolder.Visited.Add(segmentHolder.Segment);
			List<XYZ> rectanglePoints = new List<XYZ> { segmentHolder.Segment.Item1, segmentHolder.Segment.Item2 };
			Rectangle rectangle = spatialIndexer.CreateBounds(rectanglePoints);
			// Candidates are tree hits still in the remaining set; the final ToList materialises
			// them before the loop removes items from that same set.
			foreach (var neighbour in segmentTree.Intersects(rectangle).Where(remaining.Contains).ToList()
				.Where(segmentHolder.IsConnected)
				.Where(visitedHolder.IsNotVisited)
				.ToList())
			{
				stack.Push(neighbour);
				remaining.Remove(neighbour);
			}
		}
		// A segment with no connected neighbour yields a group of one.
		return visitedHolder.Visited.ToList();
	}

	private sealed partial class VisitedHolder
	{
		public HashSet<(XYZ, XYZ)> Visited;
	}

	private sealed partial class SegmentHolder
	{
		public (XYZ, XYZ) Segment;
	}
}

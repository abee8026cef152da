/*
 * Extracts the outline of a topography mesh as chains of Revit lines. Each triangle is split into
 * three index-based edges, and edges found in only one triangle are kept as the border. Those
 * edges become endpoint pairs and are chained into loops by matching endpoints, with an R-tree
 * holding one entry per segment narrowing the candidates at each loop end. Each loop then becomes
 * bound lines, dropping segments shorter than the smoothing factor. GetAllCurves instead returns
 * every distinct edge of the mesh.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoBorderAnalyser : ITopoBordersAnalyser
{
    private readonly ISegmentPairer _segmentPairer;
    private readonly IToleranceSettings _toleranceSettings;

    public TopoBorderAnalyser(ISegmentPairer segmentPairer, IToleranceSettings toleranceSettings)
    {
        _segmentPairer = segmentPairer;
        _toleranceSettings = toleranceSettings;
    }

    /// <summary>
    /// Returns an empty list when the surface's geometry holds no mesh.
    /// </summary>
    public IList<List<Line>> GetBorders(TopographySurface surface)
    {
        var mesh = GetMesh(surface);
        if (mesh == null)
        {
            return new List<List<Line>>();
        }
        return GetBorders(mesh);
    }

    public IList<List<Line>> GetBorders(Mesh mesh)
    {
        if (mesh == null)
        {
            return new List<List<Line>>();
        }

        var edges = GetEdges(mesh);
        var borderEdges = SelectBorderEdges(edges);

        var segments = ToSegments(borderEdges);
        var loops = GroupIntoLoops(segments);

        // Loops whose segments were all too short to become lines are dropped rather than returned
        // empty.
        return loops.Select(ToLines).Where(lines => lines.Count > 0).ToList();
    }

    public IList<Line> GetAllCurves(TopographySurface surface)
    {
        var mesh = GetMesh(surface);
        if (mesh == null)
        {
            return new List<Line>();
        }
        // Distinct relies on TriangleEdge equality, so an edge shared by two triangles yields one
        // line; edges whose endpoints almost coincide give null and are filtered out.
        return GetEdges(mesh).Distinct().ToList().Select(edge => edge.ToLine()).Where(line => line != null).ToList();
    }

    public IList<Line> GetAllCurves(Mesh mesh)
    {
        if (mesh == null)
        {
            return new List<Line>();
        }
        return GetEdges(mesh).Distinct().ToList().Select(edge => edge.ToLine()).Where(line => line != null).ToList();
    }

    private List<TriangleEdge> SelectSingleEdges(IList<TriangleEdge> edges)
    {
        return edges
            .GroupBy(edge => edge)
            .Where(group => group.Count() == 1)
            .SelectMany(group => group)
            .ToList();
    }

    private IList<List<System.ValueTuple<XYZ, XYZ>>> GroupIntoLoops(IList<System.ValueTuple<XYZ, XYZ>> segments)
    {
        return ChainIntoLoops(segments);
    }

    private IList<System.ValueTuple<XYZ, XYZ>> ToSegments(IList<TriangleEdge> edges)
    {
        return edges.Select(edge => edge.ToEndpoints())
            .ToList();
    }

    private List<Line> ToLines(List<System.ValueTuple<XYZ, XYZ>> segments)
    {
        return segments.Select(ToLine).Where(line => line != null).ToList();
    }

    private Line ToLine(System.ValueTuple<XYZ, XYZ> segment)
    {
        // Segments shorter than the smoothing factor give null, which ToLines filters out.
        if (segment.Item1.DistanceTo(segment.Item2) < _toleranceSettings.GetSmoothingFactor())
        {
            return null;
        }

        return Line.CreateBound(segment.Item1, segment.Item2);
    }

    /// <summary>
    /// Edges are grouped by vertex indices, and an edge shared by two triangles forms a group of
    /// two and is dropped. For triangles (0,1,2) and (0,2,3) the shared edge 0-2 goes, leaving 0-1,
    /// 1-2, 2-3 and 3-0.
    /// </summary>
    private IList<TriangleEdge> SelectBorderEdges(IList<TriangleEdge> edges)
    {
        return edges
            .GroupBy(edge => edge)
            .Where(group => group.Count() == 1)
            .SelectMany(group => group)
            .ToList();
    }

    /// <summary>
    /// Yields three edges per triangle, so n triangles give 3n edges, shared ones included.
    /// </summary>
    private IList<TriangleEdge> GetEdges(Mesh mesh)
    {
        return Enumerable
                .Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .SelectMany(GetTriangleEdges)
                .ToList();
    }

    private IEnumerable<TriangleEdge> GetTriangleEdges(MeshTriangle triangle)
    {
        return Enumerable.Range(0, 3).Select(index => new TriangleEdge(triangle, index));
    }

    private Mesh GetMesh(TopographySurface surface)
    {
        // Takes the first Mesh among the geometry objects; the as cast turns a missing one into
        // null.
        return surface
            .get_Geometry(new Options())
            .FirstOrDefault(geometry => geometry is Mesh)
            as Mesh;
    }

    /// <summary>
    /// Greedy chaining: each pass adds at most one segment, first at the loop's end, then at its
    /// start, flipping a segment that faces the wrong way. When neither end can grow, the loop is
    /// closed and a new one starts from any remaining segment. Example: A=(p0,p1), B=(p2,p1),
    /// C=(p2,p0) starting at A gives A, (p1,p2), C.
    /// </summary>
    private IList<List<System.ValueTuple<XYZ, XYZ>>> ChainIntoLoops(IList<System.ValueTuple<XYZ, XYZ>> segments)
    {
        var remaining = new HashSet<System.ValueTuple<XYZ, XYZ>>(segments);
        var loops = new List<List<System.ValueTuple<XYZ, XYZ>>>();

        var current = new List<System.ValueTuple<XYZ, XYZ>>();

        var tree = BuildTree(segments.ToList(), tol: 0.1);
        // Needs at least one segment, since First throws on an empty set.
        current.Add(remaining.First());

        _ = remaining.Remove(current.First());

        while (remaining.Count > 0)
        {
            var last = current.Last();
            XYZ startPoint;
            {
                var endPoint = last.Item2;

                var area = ServiceContainer.mkp().__n6ef90ac5122fab271488f899(new List<XYZ>() { endPoint });
                // The tree is never pruned, so hits are checked against remaining to skip segments
                // already used.
                var candidates = tree.Intersects(area).Where(remaining.Contains).ToList();

                System.ValueTuple<XYZ, XYZ> following = candidates.FirstOrDefault(segment => segment.Item1.IsAlmostEqualTo(endPoint));
                // A default tuple has a null Item1, which marks that no candidate matched.
                if (following.Item1 != null)
                {
                    current.Add(following);
                    _ = remaining.Remove(following);
                    continue;
                }

                var followingReversed = candidates.FirstOrDefault(segment => segment.Item2.IsAlmostEqualTo(endPoint));
                if (followingReversed.Item1 != null)
                {
                    // The flipped tuple is added but the original is removed, since only the
                    // original is in the set.
                    current.Add((followingReversed.Item2, followingReversed.Item1));
                    _ = remaining.Remove(followingReversed);
                    continue;
                }

                startPoint = current.First().Item1;
            }

            {
                var area = ServiceContainer.mkp().__n6ef90ac5122fab271488f899(new List<XYZ>() { startPoint });
                var candidates = tree.Intersects(area).Where(remaining.Contains).ToList();

                System.ValueTuple<XYZ, XYZ> preceding = candidates.FirstOrDefault(segment => segment.Item2.IsAlmostEqualTo(startPoint));
                if (preceding.Item1 != null)
                {
                    // Preceding segments go to the front so the loop stays ordered from start to
                    // end.
                    current.Insert(0, preceding);
                    _ = remaining.Remove(preceding);
                    continue;
                }

                var precedingReversed = candidates.FirstOrDefault(segment => segment.Item1.IsAlmostEqualTo(startPoint));
                if (precedingReversed.Item1 != null)
                {
                    current.Insert(0, (precedingReversed.Item2, precedingReversed.Item1));
                    _ = remaining.Remove(precedingReversed);
                    continue;
                }
            }

            loops.Add(current);
            current = new List<System.ValueTuple<XYZ, XYZ>>();
            var next = remaining.First();
            current.Add(next);
            _ = remaining.Remove(next);
        }

        loops.Add(current);

        return loops.Select(loop => loop.ToList()).ToList();
    }


    private RTree.RTree<System.ValueTuple<XYZ, XYZ>> BuildTree(
        IList<System.ValueTuple<XYZ, XYZ>> segments,
        double tol)
    {
        var tree = new RTree.RTree<System.ValueTuple<XYZ, XYZ>>();
        foreach (var segment in segments)
        {
            var bounds = ServiceContainer.mkp().__n6ef90ac5122fab271488f899(new List<XYZ>() { segment.Item1, segment.Item2 });
            tree.Add(bounds, segment);
        }
        return tree;
    }

    private sealed partial class TriangleEdge
    {
        private readonly IList<XYZ> _points;
        private readonly IList<uint> _indices;

        public TriangleEdge(MeshTriangle triangle, int index)
        {
            // Wraps index 2 back to 0, so the three edges are (0,1), (1,2) and (2,0).
            var nextIndex = index == 2 ? 0 : index + 1;
            _points = fzc(triangle, index, nextIndex);
            _indices = lwe(triangle, index, nextIndex);
        }

        public System.ValueTuple<XYZ, XYZ> ToEndpoints()
        {
            return (_points[0], _points[1]);
        }

        public Line ToLine()
        {
            if (_points[0].IsAlmostEqualTo(_points[1]))
            {
                return null;
            }
            return Line.CreateBound(_points[0], _points[1]);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TriangleEdge other))
            {
                return false;
            }
            // Equality ignores direction: edge 3-7 equals edge 7-3 because only membership of
            // indices is checked.
            return _indices.All(index => other._indices.Contains(index));
        }

        public override int GetHashCode()
        {
            // XOR of the indices does not depend on their order, which keeps the hash consistent
            // with Equals.
            return (int)_indices.Aggregate((first, second) => first ^ second);
        }
    }
}

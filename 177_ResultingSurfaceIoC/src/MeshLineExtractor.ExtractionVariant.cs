/*
 * Builds chains of boundary lines from a Revit mesh and returns them grouped inner-first. Each
 * triangle yields three edges. Edges that occur exactly once are kept and become endpoint pairs,
 * and pairs whose ends lie within 0.001 of each other are joined into oriented chains with the
 * help of an R-tree. After segments below the minimum length are removed, the list overload takes
 * out, round by round, the chains that surround no other remaining chain. The _doc field is
 * reassigned on every entry point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

//将Mesh分割开
internal sealed partial class MeshLineExtractor : IMeshLineExtractor
{
    /// <summary>
    /// Builds the boxes for endpoint search and the per-chain indexes for the nesting test.
    /// </summary>
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    /// <summary>
    /// Reassigned by each ExtractMeshLines call and by SetDocument.
    /// </summary>
    private Document _doc;
    public MeshLineExtractor(ISpatialIndexBuilder spatialIndexBuilder)
    {
        _spatialIndexBuilder = spatialIndexBuilder;

    }

    public IList<IList<IRevitLine>> ExtractMeshLines(Document doc, Mesh mesh)
    {
        // A null mesh gives an empty list and leaves _doc unchanged.
        if (mesh is null)
        {
            return new List<IList<IRevitLine>>();
        }

        _doc = doc;
        var lines = GenerateTrianglesMesh(mesh);
        //第一步：去重
        var rebuildLines = RemoveDuplicate(lines);
        // Pairs follow the triangle's vertex direction until chaining reverses some of them.
        var segments = ToSegments(rebuildLines);

        //第二步：将线首尾相连
        var rectangles = GenerateRectangles(segments)
            .Select(ToLines)
            .Where(t => t.Any())
            .ToList();

        //逐步计算

        return ExtractMeshLines(doc, rectangles);
    }

    /// <summary>
    /// 对线组逐层提取
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="lines"></param>
    /// <returns></returns>
    public IList<IList<IRevitLine>> ExtractMeshLines(Document doc, IList<IList<IRevitLine>> lines)
    {
        _doc = doc;

        var allRecs = new List<IList<IRevitLine>>();
        // Chains are removed from this copy as they are taken, so the input list stays unchanged.
        var residualLines = lines.ToList();
        // Built once and looked up by list reference in every round. A list instance that occurs
        // twice makes ToDictionary throw.
        var currentRtrees = GenerateRTree(lines);
        while (CollectionChecks.HasItems(residualLines))
        {
            var currentRecs = new List<IList<IRevitLine>>();

            for (var i = 0; i < residualLines.Count; i++)
            {
                var rec = residualLines[i];
                // Skipped when any other remaining chain's index holds an entry contained in this
                // chain's bounds. Example: with A nested in B, the first round takes only A, and B
                // follows once A is removed.
                if (residualLines.Where((_, rIndex) => rIndex != i).Any(other => currentRtrees[other].Contains(currentRtrees[rec].getBounds()).Any())) continue;
                currentRecs.Add(rec);
            }

            // If every remaining chain encloses another, no progress is possible. The loop stops
            // and those chains are added to the result as they are.
            if (!CollectionChecks.HasItems(currentRecs))
            {
                allRecs.AddRange(residualLines.Select(t => t.ToList()).ToList());
                break;
            }

            // Each chain is copied, so callers get fresh lists.
            allRecs.AddRange(currentRecs.Select(t => t.ToList()).ToList());

            currentRecs.ForEach(t => residualLines.Remove(t));
        }

        // No input chains means no rounds and an empty result.
        return allRecs;

    }

    private Dictionary<IList<IRevitLine>, RTree<IRevitLine>> GenerateRTree(IList<IList<IRevitLine>> lines)
    {
        return
             lines.ToDictionary(t => t, GenerateRTree);
    }

    private IList<List<ValueTuple<EnvPoint, EnvPoint>>> GenerateRectangles(IList<ValueTuple<EnvPoint, EnvPoint>> lines)
    {

        return GenerateRectanglesRaw(lines);


    }

    private IList<ValueTuple<EnvPoint, EnvPoint>> ToSegments(IList<TriangleEdge> edges)
    {
        return edges.Select(t => t.GetEndpointPair()).ToList();
    }

    private IList<IRevitLine> ToLines(List<ValueTuple<EnvPoint, EnvPoint>> segments)
    {
        return segments.Select(ToLine).Where(t => t != null).ToList();
    }

    private IRevitLine ToLine(ValueTuple<EnvPoint, EnvPoint> segment)
    {
        // Pairs below GlobalTolerance.MinLineLength turn into null, which ToLines removes.
        if (segment.Item1.DistanceTo(segment.Item2) < GlobalTolerance.MinLineLength)
        {
            return null;
        }
        return new EnvLine(segment.Item1, segment.Item2);
    }

    private IList<TriangleEdge> RemoveDuplicate(IList<TriangleEdge> edges)
    {
        // Keeps only edges that occur exactly once. An edge that two triangles share, such as 1-2
        // and 2-1, falls into a group of two and disappears.
        return edges.GroupBy(t => t)
                    .Where(t => t.Count() == 1)
                    .SelectMany(t => t)
                    .ToList();
    }

    private RTree<ValueTuple<EnvPoint, EnvPoint>> GenerateRTree_int_toPoints(IList<ValueTuple<EnvPoint, EnvPoint>> lines)
    {
        var rtree = new RTree<ValueTuple<EnvPoint, EnvPoint>>();

        foreach (var line in lines)
        {
            // Boxes are padded by 0.001 so that an endpoint query reaches segments ending on that
            // point.
            var boundingBox = _spatialIndexBuilder.ComputeBounds(new List<EnvPoint> { line.Item1, line.Item2 }, 1.0 / 1000, false);
            rtree.Add(boundingBox, line);
        }

        return rtree;
    }

    private IList<List<ValueTuple<EnvPoint, EnvPoint>>> GenerateRectanglesRaw(IList<ValueTuple<EnvPoint, EnvPoint>> lines)
    {
        if (!lines.Any())
        {
            return new List<List<ValueTuple<EnvPoint, EnvPoint>>>();
        }

        // The set of unused segments. R-tree hits are filtered against it so that no segment joins
        // two chains.
        HashSet<(EnvPoint, EnvPoint)> residulLines = new HashSet<(EnvPoint, EnvPoint)>(lines);
        List<IList<ValueTuple<EnvPoint, EnvPoint>>> rectanglesList = new List<IList<ValueTuple<EnvPoint, EnvPoint>>>();

        List<ValueTuple<EnvPoint, EnvPoint>> rectangle = new List<ValueTuple<EnvPoint, EnvPoint>>();
        var rtree = GenerateRTree_int_toPoints(lines.ToList());
        // The first chain is seeded from the set's first enumerated segment.
        rectangle.Add(residulLines.First());
        residulLines.Remove(rectangle.First());

        while (residulLines.Count > 0)
        {
            // Tail extension is tried before head extension.
            var currentPoint = rectangle.Last().Item2;

            //第一种情况
            Rectangle boundingBox = _spatialIndexBuilder.ComputeBounds(currentPoint, 1.0 / 1000, false);
            var isMatched = rtree.Intersects(boundingBox).Where(residulLines.Contains).ToList();
            // A default tuple with a null Item1 means no match was found.
            var matchedLine = isMatched.FirstOrDefault(t => t.Item1.DistanceTo(currentPoint) < 1.0 / 1000);

            if (matchedLine.Item1 != null)
            {
                rectangle.Add(matchedLine);
                residulLines.Remove(matchedLine);
                continue;
            }

            //如果另一个点
            matchedLine = isMatched.FirstOrDefault(t => t.Item2.DistanceTo(currentPoint) < 1.0 / 1000);

            if (matchedLine.Item1 != null)
            {
                // A match that touches the tail with its end point is flipped. Example: tail B
                // with candidate (C,B) appends (B,C), so the chain stays head to tail.
                rectangle.Add((matchedLine.Item2, matchedLine.Item1));
                residulLines.Remove(matchedLine);
                continue;
            }

            //第二种情况，首点匹配
            currentPoint = rectangle.First().Item1;
            boundingBox = _spatialIndexBuilder.ComputeBounds(currentPoint, 1.0 / 1000, false);
            isMatched = rtree.Intersects(boundingBox).Where(residulLines.Contains).ToList();
            matchedLine = isMatched.FirstOrDefault(t => t.Item2.DistanceTo(currentPoint) < 1.0 / 1000);

            if (matchedLine.Item1 != null)
            {
                // At the head, a segment ending at the chain's first point goes in front
                // unchanged.
                rectangle.Insert(0, matchedLine);
                residulLines.Remove(matchedLine);
                continue;
            }

            //如果另一个点
            matchedLine = isMatched.FirstOrDefault(t => t.Item1.DistanceTo(currentPoint) < 1.0 / 1000);

            if (matchedLine.Item1 != null)
            {
                // A head match that starts at the chain's first point is flipped before it is
                // inserted in front.
                rectangle.Insert(0, (matchedLine.Item2, matchedLine.Item1));
                residulLines.Remove(matchedLine);
                continue;
            }

            //如到这里
            rectanglesList.Add(rectangle);
            // No match at either end closes this chain and seeds a new one from the remaining
            // segments.
            rectangle = new List<ValueTuple<EnvPoint, EnvPoint>>();

            var firstLine = residulLines.First();
            rectangle.Add(firstLine);
            residulLines.Remove(firstLine);
        }

        // The final chain is stored after the loop ends.
        rectanglesList.Add(rectangle);
        return rectanglesList.Select(t => t.ToList()).ToList();
    }

    /// <summary>
    /// 将Mesh的面分割线
    /// </summary>
    /// <param name="mesh"></param>
    /// <returns></returns>
    private IList<TriangleEdge> GenerateTrianglesMesh(Mesh mesh)
    {
        // Three edges per triangle. Interior edges appear twice because both neighbouring
        // triangles contribute them.
        return Enumerable.Range(0, mesh.NumTriangles)
                      .Select(mesh.get_Triangle)
                      .SelectMany(t => GetEdges(t))
                      .ToList();


    }

    private IEnumerable<TriangleEdge> GetEdges(MeshTriangle triangle)
    {
        return Enumerable.Range(0, 3).Select(t => new TriangleEdge(triangle, t));
    }

    public void SetDocument(Document doc)
    {
        _doc = doc;
    }
}

/*
 * Slices a topography's triangle meshes with a horizontal plane and returns the resulting segments
 * grouped by the segment pairer. InitializeTree must run first: it stores every mesh triangle in
 * an R-tree keyed by its bounds, and GetGroupedTriangles reads that tree. For a given height, the
 * tree is queried for triangles whose bounds meet a thin slab at that height. Each triangle is cut
 * into zero or one segments, or yields all its edges when it lies flat in the plane. The segments
 * then pass through GroupToSets before being paired.
 */
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.Compareres;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshSectionBuilder : ISegmentBuilder
{
    private readonly ISegmentPairer _infoProvider;
    private readonly ISpatialIndexer _treeBuilder;
    private RTree<MeshTriangle> _tree;
    
    public MeshSectionBuilder(ISegmentPairer segmentPairer, ISpatialIndexer spatialIndexer)
    {
        _infoProvider = segmentPairer;
        _treeBuilder = spatialIndexer;
    }

    public List<List<(XYZ FirstPoint, XYZ SecpoondPoint)>> GetGroupedTriangles(double height)
    {
        Rectangle bounds = GetBoundsOfTreeInPlane(height);
        IList<MeshTriangle> intersecting = GetIntersectingTriangles(bounds);
        IList<(XYZ, XYZ)> lines = GetIntersectedLinesByHeight(intersecting, height);
        return _infoProvider.PairSegments(lines);
    }
    private IList<(XYZ, XYZ)> GetIntersectedLinesByHeight(IList<MeshTriangle> triangles, double point)
    {
        var result = triangles.SelectMany(m => GetIntersectedLinesByHeight(m, point)).ToList();
        return ServiceContainer.Inner().GroupToSets(result);
    }
    private IList<(XYZ, XYZ)> GetIntersectedLinesByHeight(MeshTriangle triangle, double point)
    {
        List<XYZ> vertices = Enumerable.Range(0, 3).Select(r => triangle.get_Vertex(r)).ToList();
        IList<Line> lines = GetLines(triangle);
        if (vertices.All(v => v.Z == point))
        {
            // A triangle lying entirely in the plane contributes each of its edges, because no
            // single cut segment describes it.
            return lines.Select(l => (l.GetEndPoint(0), l.GetEndPoint(1))).ToList();
        }
        IList<XYZ> points = GetIntersectionPoints(lines, point);
        // The tolerance comparer merges a vertex reported by two edges. A triangle touching the
        // plane at only one vertex therefore gives one point and no segment, while a proper cut
        // gives exactly two. For example, vertices at Z 0, 0 and 2 cut at 1 give the midpoints of
        // the two sloping edges.
        if (points.Count != 2)
        {
            return new List<(XYZ, XYZ)>();
        }
        return new List<(XYZ, XYZ)> { (points[0], points[1]) };
    }
    private IList<XYZ> GetIntersectionPoints(IList<Line> lines, double point)
    {
        return lines
            .SelectMany(l => GetPointFromLineByHeigth(l, point))
            .Where(p => p != null)
            .Distinct(new XYZComparer(1e-10))
            .ToList();
    }
    private IEnumerable<XYZ> GetPointFromLineByHeigth(Line line, double z)
    {
        List<XYZ> curvePoints = Enumerable.Range(0, 2)
            .Select(r => line.GetEndPoint(r))
            .ToList();
        List<double> zCoordinates = curvePoints.Select(r => r.Z).ToList();
        // An endpoint exactly at the height is returned as is; a horizontal edge lying at that
        // height returns both endpoints.
        List<XYZ> endPoints = curvePoints.Where(c => c.Z == z).ToList();
        if (!CollectionHelper.IsNullOrEmpty(endPoints))
        {
            return endPoints;
        }
        if (zCoordinates.All(a => a > z) || zCoordinates.All(a => a < z))
        {
            return new List<XYZ>();
        }
        // The endpoints straddle z here, so their Z values differ and the ratio is the fraction
        // along the edge. For example, Z 0 to 4 cut at 1 gives 0.25, a quarter of the way from the
        // start.
        double setPoint = (z - zCoordinates[0]) / (zCoordinates[1] - zCoordinates[0]);
        if (setPoint < -1e-10 || setPoint > 1 + 1e-10)
        {
            return new List<XYZ>();
        }
        return new List<XYZ> { line.GetEndPoint(0) + line.Length * setPoint * line.Direction };
    }

    private IList<Line> GetLines(MeshTriangle triangle)
    {
        List<Line> lines = new List<Line>();
        for (int i = 0; i < 3; i++)
        {
            int next = i == 2 ? 0 : i + 1;
            XYZ start = triangle.get_Vertex(i);
            XYZ end = triangle.get_Vertex(next);
            // Edges shorter than this length are skipped, so a triangle may yield fewer than three
            // lines.
            if (start.DistanceTo(end) < 0.0032808398950131233)
            {
                continue;
            }
            lines.Add(
                Line.CreateBound(start, end));
        }
        return lines;
    }
    private IList<MeshTriangle> GetIntersectingTriangles(Rectangle bounds)
    {
        return _tree.Intersects(bounds);
    }
    private Rectangle GetBoundsOfTreeInPlane(double height)
    {
        Rectangle bounds = _tree.getBounds();
        if (bounds == null)
        {
            return null;
        }
        // Keeps the tree's full X and Y extent and narrows Z to height ±0.001, cast to float
        // because the R-tree rectangle takes float coordinates.
        return new Rectangle(bounds.get(0).Value.min,
            bounds.get(1).Value.min,
            bounds.get(0).Value.max,
            bounds.get(1).Value.max,
            (float)(height - 0.001),
            (float)(height + 0.001)
            );
    }
    public void InitializeTree(ITopographyElement topography)
    {
        IList<Mesh> meshes = topography.GetMeshes();
        _tree = BuildTree(meshes);
    }
    private RTree<MeshTriangle> BuildTree(IList<Mesh> meshes)
    {
        RTree<MeshTriangle> tree = new RTree<MeshTriangle>();
        foreach (Mesh mesh in meshes)
        {
            for (int triangleIndex = 0; triangleIndex < mesh.NumTriangles; triangleIndex++)
            {
                MeshTriangle triangle = mesh.get_Triangle(triangleIndex);
                tree.Add(
                    _treeBuilder.CreateBounds(triangle),
                     triangle);                   
            }
        }
        return tree;
    }
}

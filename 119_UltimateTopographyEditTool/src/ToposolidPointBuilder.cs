/*
 * Finds plan positions where two toposolid surfaces, or a toposolid and a given set of faces,
 * disagree in elevation, and returns those points lifted to the reference surface's elevation.
 * Each public method follows the same path. It collects candidate points, either as mesh vertices
 * of top faces or as plan crossings of flattened top-face edges. It asks the face calculator for
 * an elevation at each point, then keeps the points whose own z is off from that elevation by more
 * than ElevationTolerance. Initialise must run before any mesh vertices are gathered, because
 * GetMeshVertices reads the short-curve tolerance it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Stateful between calls: each public call that gathers mesh vertices overwrites document and
/// shortCurveTolerance through Initialise.
/// </summary>
internal sealed class ToposolidPointBuilder : IToposolidComparer
{
    /// <summary>
    /// Shared threshold for both merging points and judging deviation: a point whose z lies within
    /// this distance of the face elevation counts as lying on the surface.
    /// </summary>
    private const double ElevationTolerance = 0.0032808398950131233;

    private readonly IFaceCalculator faceCalculator;
    private readonly IRTreeXYZComparer pointComparer;
    private readonly ISpatialIndexer spatialIndexer;
    private Document document;
    /// <summary>
    /// Copied from the document's application by Initialise and used as the merge distance when
    /// collapsing triangulation vertices.
    /// </summary>
    private double shortCurveTolerance;
    public ToposolidPointBuilder(IFaceCalculator faceCalculator, IRTreeXYZComparer pointComparer, ISpatialIndexer spatialIndexer)
    {
        this.faceCalculator = faceCalculator;
        this.pointComparer = pointComparer;
        this.spatialIndexer = spatialIndexer;
    }

    /// <summary>
    /// Returns source-surface points for every vertex of either toposolid that is off the source
    /// surface. For example, a target vertex at z 10.0 over a source face at 10.01 is returned as
    /// (x, y, 10.01), while one over a face at 10.002 is dropped.
    /// </summary>
    public IList<XYZ> CompareToposolids(Toposolid source, Toposolid target)
    {
        // Must come before GetMeshVertices, which depends on shortCurveTolerance.
        Initialise(source);

        var targetVertices = GetMeshVertices(target);
        var vertices = GetMeshVertices(source);

        //we need to distinct-ify the vertices before passing them in to avoid distinct points that share xy but have different z
        vertices = pointComparer.InitialiseAndDistinct(targetVertices.Concat(vertices).ToList(), ElevationTolerance, true);

        var faces = GetTopFaces(source);

        // The result is index-aligned with vertices, and the ToPoints helpers rely on that pairing
        // by position.
        var zVals = ComputeElevations(vertices, faces);

        return ToPointsOnFaces(vertices, zVals);
    }

    /// <summary>
    /// Follows the same path as CompareToposolids, and the returned points come from
    /// ToDeviatingPoints.
    /// </summary>
    public IList<XYZ> DiffToposolids(Toposolid source, Toposolid target)
    {
        Initialise(source);
        var targetVertices = GetMeshVertices(target);
        var sourceVertices = GetMeshVertices(source);
        //we need to distinct-ify the vertices before passing them in to avoid distinct points that share xy but have different z
        var vertices = pointComparer.InitialiseAndDistinct(targetVertices.Concat(sourceVertices).ToList(), ElevationTolerance, true);
        var faces = GetTopFaces(source);
        var zVals = ComputeElevations(vertices, faces);
        ToPointsWithElevation(vertices, zVals);
        return ToDeviatingPoints(vertices, zVals);
    }


    /// <summary>
    /// Takes xys and zVals and merges them together into XYZ
    /// </summary>
    private IList<XYZ> ToDeviatingPoints(IList<XYZ> points, IList<double?> elevations)
    {
        // Pairs each point with its elevation by index and skips points with no elevation. Only
        // differences strictly above ElevationTolerance are kept, and each kept point is moved to
        // the face elevation.
        return points
            .Select((j, x) => (j, elevations[x]))
            .Where(j => j.Item2.HasValue)
            .Where(j => Math.Abs(j.Item1.Z - j.Item2.Value) > ElevationTolerance)
            .Select(j => new XYZ(j.Item1.X, j.Item1.Y, j.Item2.Value))
            .ToList();
    }

    private IList<XYZ> ToPointsWithElevation(IList<XYZ> points, IList<double?> elevations)
    {
        // Keeps every point that received an elevation, with no tolerance test, and replaces its z
        // with that elevation.
        return points
            .Select((j, x) => (j, elevations[x]))
            .Where(j => j.Item2.HasValue)
            .Select(j => new XYZ(j.Item1.X, j.Item1.Y, j.Item2.Value))
            .ToList();
    }

    /// <summary>
    /// Checks only the toposolid's own mesh vertices against caller-supplied faces; no second
    /// vertex set is merged in.
    /// </summary>
    public IList<XYZ> CompareFaces(IList<Face> faces, Toposolid toposolid)
    {
        Initialise(toposolid);
        var vertices = GetMeshVertices(toposolid);
        var zVals = ComputeElevations(vertices, faces);
        return ToPointsOnFaces(vertices, zVals);
    }

    /// <summary>
    /// Needs no Initialise, since no mesh vertices are gathered.
    /// </summary>
    public IList<XYZ> IntersectToposolids(Toposolid source, Toposolid target)
    {
        IList<Face> vertices = GetTopFaces(source);
        IList<Face> i2 = GetTopFaces(target);

        IList<Curve> q = GetFlatEdgeCurves(vertices);
        IList<Curve> qq = GetFlatEdgeCurves(i2);

        // Plan crossings between the source and target top-face edges, excluding crossings at
        // curve endpoints.
        var flattenedCurves = FindIntersections(q, qq);

        // Crossings that fall outside every source face get no elevation and are removed by
        // ToPointsWithElevation, so res holds source-surface points only.
        var zVal = ComputeElevations(flattenedCurves, vertices);

        var res = ToPointsWithElevation(flattenedCurves, zVal);

        var zval2 = ComputeElevations(res, i2);

        // Keeps crossings where the target surface sits at least ElevationTolerance away from the
        // source surface and returns them at the target elevation.
        return ToPointsOffTolerance(res, zval2);

    }

    private IList<Curve> GetFlatEdgeCurves(IList<Face> faces)
    {
        var b = GetEdgeCurves(faces);
        return FlattenCurves(b);
    }

    private IList<Curve> GetEdgeCurves(IList<Face> faces)
    {
        // ToHashSet removes edges repeated across faces or loops, as judged by Edge equality,
        // before they are turned into curves.
        return faces.SelectMany(b => b.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(c => c.Cast<Edge>())
            .ToHashSet()
            .Select(b => b.AsCurve())
            .ToList();
    }

    private IList<XYZ> ToPointsOffTolerance(IList<XYZ> points, IList<double?> elevations)
    {
        return points
            .Select((j, x) => (j, elevations[x]))
            .Where(j => j.Item2.HasValue)
            .Where(j => Math.Abs(j.Item1.Z - j.Item2.Value) >= ElevationTolerance)
            .Select(j => new XYZ(j.Item1.X, j.Item1.Y, j.Item2.Value))
            .ToList();
    }

    /// <summary>
    /// Tessellates the edge points of the source top faces and reports where the target top faces
    /// lie at a different height.
    /// </summary>
    public IList<XYZ> ProjectEdgePoints(Toposolid source, Toposolid target)
    {
        IList<XYZ> vertices = GetTopEdgePoints(source);
        IList<Face> i2 = GetTopFaces(target);
        IList<double?> res = ComputeElevations(vertices, i2);

        return ToMismatchedPoints(vertices, res);
    }

    public IList<XYZ> CompareWithOptions(Toposolid source, ITopographyElement target)
    {
        IList<Face> vertices = GetTopFaces(source);
        IList<Face> i2 = target.GetFaces();

        IList<Curve> q = GetFlatEdgeCurves(vertices);
        IList<Curve> qq = GetFlatEdgeCurves(i2);

        var flattenedCurves = FindIntersections(q, qq);

        var zVal = ComputeElevations(flattenedCurves, vertices);

        var res = ToPointsWithElevation(flattenedCurves, zVal);

        var zval2 = ComputeElevations(res, i2);

        return ToPointsOffTolerance(res, zval2);
    }

    private IList<XYZ> ToMismatchedPoints(IList<XYZ> points, IList<double?> elevations)
    {
        // Points with no target elevation pass IsMissingOrDeviating but become null in the next
        // Select and are filtered out. The net result is only deviating points, placed at the
        // target elevation.
        return points
            .Select((j, x) => (j, elevations[x]))
            .Where((j, x) => IsMissingOrDeviating(j))
            .Select(j => j.Item2.HasValue ? new XYZ(j.Item1.X, j.Item1.Y, j.Item2.Value) : null)
            .Where(j => j != null)
            .ToList();
    }

    private bool IsMissingOrDeviating((XYZ, double?) a)
    {
        if (!a.Item2.HasValue) { return true; }

        return Math.Abs(a.Item1.Z - a.Item2.Value) > ElevationTolerance;

    }

    private IList<XYZ> GetTopEdgePoints(Toposolid toposolid)
    {
        // Counts each edge across all top-face loops and keeps those that occur only once. Each
        // kept edge is tessellated into points, so neighbouring curves can yield the same
        // endpoint.
        return HostObjectUtils.GetTopFaces((HostObject)toposolid)
            .Select(toposolid.GetGeometryObjectFromReference)
            .OfType<Face>()
            .SelectMany(b => b.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(c => c.Cast<Edge>())
            .GroupBy(b => b)
            .Where(b => b.Count() == 1)
            .Select(b => b.Key.AsCurve())
            .SelectMany(b => b.Tessellate())
            .ToList();

    }
    private IList<XYZ> FindIntersections(IList<Curve> a, IList<Curve> i)
    {
        // The tree indexes the first list; each curve of the second list is then tested only
        // against tree entries whose bounds overlap its own.
        var curveTree = BuildCurveTree(a);
        return i
            .SelectMany(b => FindIntersections(b, curveTree))
            .ToList();
    }
    private IEnumerable<XYZ> FindIntersections(Curve curve, RTree<Curve> curveTree)
    {
        var boundingBox = spatialIndexer.CreateBounds(curve, (double?)null);
        return curveTree
            .Intersects(boundingBox)
            .SelectMany(b => IntersectCurvePair(curve, b))
            .ToList();
    }
    private IEnumerable<XYZ> IntersectCurvePair(Curve a, Curve i)
    {
        // Crossings that nearly coincide with an endpoint of either curve are discarded, so curves
        // that merely touch end to end, or share a vertex, produce no points.
        var ints = CurveIntersectionExtensions.IntersectCurves(a, i);
        if (!ints.Any())
        {
            return new List<XYZ>();
        }
        var vertices = GetEndPoints(a).Concat(GetEndPoints(i)).ToList();
        var res = ints
            .Where(j => vertices.All(k => !k.IsAlmostEqualTo(j)))
            .ToList();
        return res;
    }
    private IList<XYZ> GetEndPoints(Curve curve)
    {
        return Enumerable.Range(0, 2) //get points 0 and 1 from curve
            .Select(curve.GetEndPoint) //get the endpoint
            .ToList();
    }
    private RTree<Curve> BuildCurveTree(IList<Curve> curves)
    {
        return spatialIndexer.BuildCurveTree2(curves, 0.001);
    }
    private IList<Curve> GetFlatTopEdgeCurves(Toposolid toposolid)
    {
        var b = GetTopEdgeCurves(toposolid);
        return FlattenCurves(b);
    }

    private IList<Curve> FlattenCurves(IList<Curve> curves)
    {
        // Removes null entries from GeomUtils.FlatCurves before the curves are indexed or
        // intersected.
        return GeomUtils.FlatCurves(curves)
            .Where(b => b != null)
            .ToList();
    }
    private IList<Curve> GetTopEdgeCurves(Toposolid toposolid)
    {
        // Like GetEdgeCurves, but it reads the faces from the toposolid's top-face references
        // itself.
        return HostObjectUtils.GetTopFaces((HostObject)toposolid)
            .Select(toposolid.GetGeometryObjectFromReference)
            .OfType<Face>()
            .SelectMany(b => b.EdgeLoops.Cast<EdgeArray>())
            .SelectMany(c => c.Cast<Edge>())
            .ToHashSet()
            .Select(b => b.AsCurve())
            .ToList();
    }

    /// <summary>
    /// This method ensure that the Z values in the selection points get set correctly based on the top faces of the origin toposolid.
    /// </summary>
    private IList<XYZ> ToPointsOnFaces(IList<XYZ> points, IList<double?> elevations)
    {
        // Points without an elevation fail IsDeviating, so only deviating points with a face
        // elevation reach ToPointAtElevation.
        return points
            .Select((j, x) => (j, elevations[x]))
            .Where((j, x) => IsDeviating(j))
            .Select(ToPointAtElevation)
            .Where(j => j != null)
            .ToList();
    }

    private bool IsDeviating((XYZ, double?) a)
    {
        // Unlike IsMissingOrDeviating, a missing elevation counts as not deviating.
        if (!a.Item2.HasValue) { return false; }

        return Math.Abs(a.Item1.Z - a.Item2.Value) > ElevationTolerance;
    }

    private XYZ ToPointAtElevation((XYZ, double?) a)
    {
        if (!a.Item2.HasValue) { return null; }

        return new XYZ(a.Item1.X, a.Item1.Y, a.Item2.Value);
    }

    private IList<Face> GetTopFaces(Toposolid toposolid)
    {
        // Resolves each top-face reference to its geometry and drops any result that is not a
        // Face.
        return HostObjectUtils.GetTopFaces((HostObject)toposolid).Select(toposolid.GetGeometryObjectFromReference).Where(b => b is Face).Cast<Face>().ToList();
    }
    private IList<double?> ComputeElevations(IList<XYZ> points, IList<Face> faces)
    {
        // Callers assume one nullable elevation per input point, in the same order.
        return faceCalculator.CheckFaces(points, faces);
    }

    private IList<XYZ> GetMeshVertices(Toposolid toposolid)
    {
        // Each top face is triangulated separately, so vertices on shared edges appear once per
        // face until they are merged below.
        var vertices = GetTopFaces(toposolid)
            .Select(b => b.Triangulate())
            .SelectMany(b => b.Vertices)
            .ToList();

        //distinct-ify them, removing vertices that would collapse into a single point when flattened to z=0
        return pointComparer.InitialiseAndDistinct(vertices, shortCurveTolerance, false);
    }

    private void Initialise(Toposolid toposolid)
    {
        // Must be called with the element whose document supplies the tolerance before
        // GetMeshVertices is used.
        document = toposolid.Document;
        shortCurveTolerance = document.Application.ShortCurveTolerance;
    }
}

/*
 * Cuts a Revit mesh down to the part that lies inside closed border curves. GetMeshInsideBorders
 * first stores the document, then turns the mesh into triangles. It raises every tessellated
 * border segment into a vertical quad wall reaching one unit past the mesh's lowest and highest
 * vertex, and hands the triangles and walls to the refiner. It then keeps the returned triangles
 * whose center, dropped to elevation zero, lies inside the border loops, found through an R-tree
 * of the curves. Last, it converts the kept triangles back into a mesh for the stored document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceMeshCutter : IMeshCutter
{
    /// <summary>
    /// Collaborators are set once in the constructor; of all the fields, only _document changes
    /// after construction, once per call.
    /// </summary>
    private readonly IMeshConverter _meshConverter;
    private readonly ITriangulationService _triangulationService;
    private readonly ICounterService _counterService;
    private readonly ITriangleRefiner2 _triangleRefiner;
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private readonly GeometryHelper _geometryHelper;
    /// <summary>
    /// Written by SetDocument at the start of each GetMeshInsideBorders call and read by the
    /// refiner, the final conversion and ResolveConnections.
    /// </summary>
    private Document _document;

    public SurfaceMeshCutter(
        IMeshConverter meshConverter,
        ITriangulationService triangulationService,
        ICounterService counterService,
        ITriangleRefiner2 triangleRefiner,
        ISpatialIndexBuilder spatialIndexBuilder,
        GeometryHelper geometryHelper)
    {
        _meshConverter = meshConverter;
        _triangulationService = triangulationService;
        _counterService = counterService;
        _triangleRefiner = triangleRefiner;
        _spatialIndexBuilder = spatialIndexBuilder;
        _geometryHelper = geometryHelper;
    }
        
    /// <summary>
    /// Overload for straight lines: each inner list is cast element by element to Curve and
    /// forwarded, keeping the grouping of loops.
    /// </summary>
    public Mesh GetMeshInsideBorders(Document doc, Mesh mesh, IList<IList<Line>> revitBorders, int closeDuctSpace)
    {
        return GetMeshInsideBorders(doc, mesh, revitBorders.Select(l => (IList<Curve>)l.Cast<Curve>().ToList()).ToList(), closeDuctSpace);
    }

    /// <summary>
    /// The mesh's triangles cut by walls raised on the borders (over the mesh's whole height), those inside the
    /// borders (seen in plan) made into a mesh again.
    /// </summary>
    public Mesh GetMeshInsideBorders(Document doc, Mesh mesh, IList<IList<Curve>> revitBorders, int closeDuctSpace)
    {
        // Has to come first, because the refiner and the final Convert read _document.
        SetDocument(doc);
        IList<ITriangle> triangles = GetTrianglesFromFaces(mesh);
        // The loops are flattened into one curve list here; each tessellated segment of every
        // curve becomes its own wall.
        IList<IVerticalBorder> walls = GetSolidBuildVerticalBorders(revitBorders.SelectMany(l => l).ToList(), mesh);
        // Refining before clipping means the center test below is applied to the pieces the
        // refiner returns, not to the original triangles.
        IList<ITriangle> cut = GetCutMeshTruncatedByClosedDuctsSpaceOnRoad(triangles, walls);
        IList<ITriangle> inside = ClipMeshTo(cut, revitBorders);
        // closeDuctSpace reaches only this conversion and plays no part in the cutting or the
        // inside test.
        return _meshConverter.Convert(_document, inside, closeDuctSpace);
    }

    /// <summary>
    /// One list of Revit XYZ points per triangle, in the triangle's point order.
    /// </summary>
    private IList<IList<XYZ>> GetTrianglesXyz(IList<ITriangle> triangles)
    {
        return triangles.Select(t => (IList<XYZ>)t.Points.Select(p => p.ToXYZ()).ToList()).ToList();
    }

    /// <summary>
    /// Wall heights span all triangle points with one unit of margin. Example: points with Z from
    /// 10 to 25 give walls from 9 to 26.
    /// </summary>
    private IList<IVerticalBorder> GetVerticalBorders(List<Curve> armatureChainRevitCurves, IList<IList<XYZ>> trianglesXyz)
    {
        var armatureChainPoints = trianglesXyz.SelectMany(l => l).ToList();
        var minZ = armatureChainPoints.Min(p => p.Z) - 1;
        var maxZ = armatureChainPoints.Max(p => p.Z) + 1;

        var segments = CreateArmatureChainCurveCurveSegments(armatureChainRevitCurves);
        return GetVerticalBorders(segments,
            maxZ,
            minZ);
    }

    /// <summary>
    /// Builds one SurfaceTriangle per point list, keeping the point order.
    /// </summary>
    private IList<ITriangle> GetNearTriangles(IList<IList<XYZ>> trianglesXyz)
    {
        return trianglesXyz
            .Select(l => l.Select(p => new EnvPoint(p)).ToList())
            .Select(points => new SurfaceTriangle(points))
            .Cast<ITriangle>()
            .Where(t => t is not null).ToList();
    }

    /// <summary>
    /// Borders are tessellated into segments, their near ends merged, chained into lines and
    /// wrapped as SurfaceLoop, then connections are resolved against _document. That document must
    /// already be set. A triangle is kept if its center lies inside any resulting loop.
    /// </summary>
    private IList<ITriangle> GetTrianglesOnCircuit(IList<ITriangle> nearTriangles, IList<IList<Curve>> armatureChainRevitCurves)
    {
        var envLines = GetArmatureChainCurves(armatureChainRevitCurves);
        var revitLines = GetLines(envLines.Cast<IRevitLine>().ToList());
        var groupIntersectingLines = new GeometryHelpers().ChainLines(revitLines)
            .Select(line => new SurfaceLoop(line))
            .ToList();
        var loopBorders = _geometryHelper.ResolveConnections(_document, groupIntersectingLines);

        return nearTriangles
            .Where(t => IsPointInside(t, loopBorders))
            .ToList();
    }

    /// <summary>The lines with their near ends joined into shared points, as the chaining needs them (as the triangle joins its bounds).</summary>
    private IList<IRevitLine> GetLines(IList<IRevitLine> lines) => new LineMerger(_spatialIndexBuilder).Merge(lines, 1e-5);

    /// <summary>
    /// The center is taken at elevation 0, so the test is made in plan only.
    /// </summary>
    private bool IsPointInside(ITriangle nearTriangle, IList<SurfaceLoop> loopBorders)
    {
        var point = new GeometryHelpers().EnvPointWithElevation(nearTriangle.Center, 0d);

        return loopBorders.Any(d => d.IsPointInside(point));
    }

    /// <summary>
    /// Flattens the loops and tessellates every curve, collecting all segments from all curves in a
    /// single list.
    /// </summary>
    private IList<EnvLine> GetArmatureChainCurves(IList<IList<Curve>> curves)
    {
        var envLineList = curves
            .SelectMany(l => l)
            .SelectMany(GetArmatureChainCurves)
            .Where(l => l is not null)
            .ToList();

        return envLineList;
    }
    private IList<EnvLine> GetArmatureChainCurves(Curve c)
    {
        var envLines = new List<EnvLine>();
        // Tessellate returns points along the curve from start to end, so consecutive pairs cover
        // the whole curve.
        var tessellate = c.Tessellate();
        var vertices = tessellate.Select(p => p.ToEnvPoint()).ToList();
           
        for (var i = 0; i < vertices.Count - 1; i++)
        {
            // The loop stops before the last vertex, so this test is never true and no closing
            // segment is added. A curve tessellated into n points gives n-1 open segments here,
            // like the open chain built in GetPointsSegment.
            var nextIndex = i == vertices.Count - 1 ? 0 : i + 1;
            envLines.Add(new EnvLine(vertices[i], vertices[nextIndex]));
        }

        return envLines;
    }

    /// <summary>
    /// Same height rule as the other overloads, here taken from the triangle points; each line
    /// gives one wall from its start point to its end point.
    /// </summary>
    private IList<IVerticalBorder> GetVerticalBorders(IList<IRevitLine> curves, IList<ITriangle> triangles)
    {
        var minZ = triangles.SelectMany(t => t.Points).Min(p => p.Z) - 1;
        var maxZ = triangles.SelectMany(t => t.Points).Max(p => p.Z) + 1;
        var env = new GeometryHelpers();
            
        return curves.Select(line => GetVerticalBorders(line, maxZ, minZ, env)).ToList();
    }

    private IVerticalBorder GetVerticalBorders(IRevitLine line, double maxZ, double minZ, GeometryHelpers env)
    {
        // Corners go bottom start, bottom end, top end, top start, so the outline runs once around
        // the wall face.
        return new VerticalBorder(new List<EnvPoint>
        {
            env.EnvPointWithElevation(line.GetEndPoint(0), minZ),
            env.EnvPointWithElevation(line.GetEndPoint(1), minZ),
            env.EnvPointWithElevation(line.GetEndPoint(1), maxZ),
            env.EnvPointWithElevation(line.GetEndPoint(0), maxZ)
        });
    }

    /// <summary>
    /// Border curves are flattened into one list, passed through GetCurveOnZeroLevel and indexed in
    /// an R-tree with tolerance 0.001. A triangle stays if its center is inside the curve loops.
    /// </summary>
    private IList<ITriangle> ClipMeshTo(IList<ITriangle> triangles, IList<IList<Curve>> armatureChainRevitCurves)
    {
        var curveCurvesArray = GetArmatureChainRevitCurves(armatureChainRevitCurves);
        RTree.RTree<Curve> tree = _spatialIndexBuilder.BuildIndex(curveCurvesArray, 0.001);
        return triangles
            .Where(t => IsPointInside(t, tree))
            .ToList();
    }
    private bool IsPointInside(ITriangle triangle, RTree.RTree<Curve> tree)
    {
        var envPoint = new GeometryHelpers();
        // The center at elevation 0 is tested against curves taken through GetCurveOnZeroLevel,
        // which is also called with 0.
        var xyz = envPoint.EnvPointWithElevation(triangle.Center, 0d).ToXYZ();
        const int considerSpace = 11;
        return envPoint.IsPointInsideCurveLoops(xyz, tree, considerSpace);
    }
    private IList<Curve> GetArmatureChainRevitCurves(IList<IList<Curve>> curves)
    {
        return curves
            .SelectMany(l => l)
            .Select(GetCurveOnZeroLevel)
            .Where(l => l is not null)
            .ToList();
    }

    /// <summary>
    /// Passes the curve to ResampleCurve with 0. A null result is removed by the filter in
    /// GetArmatureChainRevitCurves.
    /// </summary>
    private Curve GetCurveOnZeroLevel(Curve curve)
    {
        return new GeometryHelpers().ResampleCurve(curve, 0d);
    }

    private IList<ITriangle> GetCutMeshTruncatedByClosedDuctsSpaceOnRoad(IList<ITriangle> triangles, IList<IVerticalBorder> verticalBorders)
    {
        // The refiner's output replaces the input triangles for the rest of the pipeline.
        return _triangleRefiner.Refine(_document, triangles, verticalBorders);
    }

    private IList<IVerticalBorder> GetSolidBuildVerticalBorders(IList<Curve> armatureChainRevitCurves, Mesh mesh)
    {
        // Heights come from the mesh's own vertices with one unit of margin: vertices from Z 0 to
        // 4 give walls from -1 to 5. A mesh with no vertices makes Max throw
        // InvalidOperationException.
        var maxZ = mesh.Vertices.Max(p => p.Z) + 1;
        var minZ = mesh.Vertices.Min(p => p.Z) - 1;
        var segments = CreateArmatureChainCurveCurveSegments(armatureChainRevitCurves);
            
        return GetVerticalBorders(segments, maxZ, minZ);
    }
    private IList<IVerticalBorder> GetVerticalBorders(IList<(EnvPoint, EnvPoint)> armatureChainPoints, double maxZ, double minZ)
    {
        var env = new GeometryHelpers();
        // One wall per segment, with all of them sharing one GeometryHelpers instance.
        return armatureChainPoints.Select(p => GetVerticalBorders(p, maxZ, minZ, env)).ToList();
    }

    private IVerticalBorder GetVerticalBorders((EnvPoint, EnvPoint) p, double maxZ, double minZ, GeometryHelpers env)
    {
        // Same corner order as the line overload: Item1 at the bottom, Item2 at the bottom, Item2
        // at the top, Item1 at the top.
        return new VerticalBorder(new List<EnvPoint>
        {
            env.EnvPointWithElevation(p.Item1, minZ),
            env.EnvPointWithElevation(p.Item2, minZ),
            env.EnvPointWithElevation(p.Item2, maxZ),
            env.EnvPointWithElevation(p.Item1, maxZ)
        });
    }

    private IList<(EnvPoint, EnvPoint)> CreateArmatureChainCurveCurveSegments(IList<Curve> armatureChainCurves)
    {
        // Segments from all curves go into one list; the end of one curve is not joined to the
        // start of the next.
        return armatureChainCurves
            .SelectMany(GetPointsSegment)
            .ToList();
    }
    private IList<(EnvPoint, EnvPoint)> GetPointsSegment(Curve c)
    {
        var points = new List<(EnvPoint, EnvPoint)>();
        var vertices = c.Tessellate();
           
        for (var i = 0; i < vertices.Count - 1; i++)
        {
            // The loop stops before the last vertex, so no segment wraps back to index 0 and each
            // tessellated curve gives an open chain. Three vertices A, B, C give segments A-B and
            // B-C, which is one vertical wall per segment.
            var nextIndex = i == vertices.Count - 1 ? 0 : i + 1;
            // Each Revit XYZ is wrapped into an EnvPoint through the target-typed new.
            points.Add(new(new(vertices[i]), new(vertices[nextIndex])));
        }

        return points;
    }

    private void SetDocument(Document doc)
    {
        // The only place that writes _document.
        _document = doc;
    }

    private IList<ITriangle> GetTrianglesFromFaces(Mesh mesh)
    {
        // This conversion takes no document; the triangles come straight from the mesh converter.
        return _meshConverter.Convert(mesh);
    }
}

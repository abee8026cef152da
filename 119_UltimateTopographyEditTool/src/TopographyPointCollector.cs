/*
 * Collects point sets from a Toposolid: its slab-shape vertices, surface and edge points mapped
 * through a per-toposolid transformer, and points sampled along its generated edges.
 * GetBoundaryPoints runs the edge points through the path builder against the vertices and surface
 * points to get a first layer. It turns that layer into a flat polygon, keeps the generated edge
 * samples inside it, runs the path builder again, and merges both layers without near-duplicates.
 * GetNotLeadingVertices and GetSplitPoints combine the same helpers differently. Helpers read the
 * document and resolution fields, which only SetupHelperMembers sets, so public entry points must
 * call it first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Each public method returns an empty list when the element is not a Toposolid, before any
/// document work is done.
/// </summary>
internal sealed class TopographyPointCollector : IPointExtractor, IElementPointProvider
{
    private readonly IToposolidDataStore toposolidDataStore;
    private readonly ITopographyPointSource topographyPointSource;
    private readonly IPointTransformer pointTransformer;
    private readonly IRTreeXYZComparer rTreeXyzComparer;
    private readonly ISpatialIndexer spatialIndexer;
    private readonly IEdgeProvider edgeProvider;
    private readonly IPointPathBuilder pointPathBuilder;
    private readonly IValidatable validatable;
    /// <summary>
    /// Set by SetupHelperMembers from the selected element; used to regenerate, to transform points
    /// and to read VertexTolerance.
    /// </summary>
    private Document document;
    /// <summary>
    /// ShortCurveTolerance of the application, used as the merge distance when building boundary
    /// curves.
    /// </summary>
    private double resolution;

    public TopographyPointCollector(IToposolidDataStore toposolidDataStore,
        ITopographyPointSource topographyPointSource, IPointTransformer pointTransformer,
        IRTreeXYZComparer rTreeXyzComparer, ISpatialIndexer spatialIndexer,
        IEdgeProvider edgeProvider, IPointPathBuilder pointPathBuilder,
        IValidatable validatable)
    {
        this.toposolidDataStore = toposolidDataStore;
        this.topographyPointSource = topographyPointSource;
        this.pointTransformer = pointTransformer;
        this.rTreeXyzComparer = rTreeXyzComparer;
        this.spatialIndexer = spatialIndexer;
        this.edgeProvider = edgeProvider;
        this.pointPathBuilder = pointPathBuilder;
        this.validatable = validatable;
    }

    public IList<XYZ> GetBoundaryPoints(Element selectedElement)
    {
        var toposolid = selectedElement as Toposolid;

        if (toposolid == null)
        {
            return new List<XYZ>();
        }

        // Must precede the helpers below, which use the document and resolution fields.
        SetupHelperMembers(selectedElement);

        // May be null; the surface and edge point helpers then return empty lists, leaving only
        // slab vertices in the first layer.
        var planeTransformer = toposolidDataStore.GetToposolidData(toposolid);
        var topoSlabVertices = GetTopoVertices(toposolid);
        var surfacePoints = GetSurfacePoints(toposolid, planeTransformer);
        var edgePoints = GetEdgePoints(toposolid, planeTransformer);

        var slabVerticesAndSurfacePoints = topoSlabVertices.Concat(surfacePoints).ToList();

        var firstLayerPointsOnCurves =
            pointPathBuilder.BuildPath(edgePoints, slabVerticesAndSurfacePoints, false, 1e-05);

        // The first layer is flattened into the boundary polygon here, and the generated edge
        // samples are the points filtered by it.
        var secondLayerBoundariesAndFirstLayer =
            GetPointsInsideTransformedBoundary(firstLayerPointsOnCurves, toposolid);

        var secondLayerPointsOnCurves =
            pointPathBuilder.BuildPath(edgePoints, secondLayerBoundariesAndFirstLayer, false, 1e-05);

        // Merges both layers and removes near-coincident points at the comparer's fixed tolerance.
        return rTreeXyzComparer.InitialiseAndDistinct(
            firstLayerPointsOnCurves.Concat(secondLayerPointsOnCurves).ToList(),
            0.0032808398950131233, true);
    }

    private IList<XYZ> GetPointsInsideTransformedBoundary(IList<XYZ> points, Toposolid toposolid)
    {
        // Argument order matters: the transformed points become the polygon and the edge vertices
        // are filtered against it.
        var transformedPoints = pointTransformer.TransformPoints(document, points);
        var boundaryVertices = GetGeneratedBoundaryVertices(toposolid);
        return GetPointsInsideBoundary(transformedPoints, boundaryVertices);
    }

    public IList<XYZ> GetOutlinePoints(Element selectedElement)
    {
        var toposolid = selectedElement as Toposolid;

        if (toposolid == null)
        {
            return new List<XYZ>();
        }

        // Enabling the editor changes the element, and the regenerate makes the vertex list
        // reflect that before it is read.
        using var slabShapeEditor = toposolid.GetSlabShapeEditor();
        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            selectedElement.Document.Regenerate();
        }

        return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(vertex => vertex.Position).ToList();
    }

    /// <summary>
    /// Returns slab vertices plus surface points that are not near any of them in plan, run through
    /// the path builder against the edge points.
    /// </summary>
    public IList<XYZ> GetNotLeadingVertices(Element selectedElement)
    {
        var toposolid = selectedElement as Toposolid;

        if (toposolid == null)
        {
            return new List<XYZ>();
        }

        SetupHelperMembers(selectedElement);

        var planeTransformer = toposolidDataStore.GetToposolidData(toposolid);
        var topoSlabVertices = GetTopoVertices(toposolid);
        var boundariesAndFirstLayer =
            GetBoundariesIncludingOnesFromFirstLayer(topoSlabVertices, toposolid, planeTransformer);
        return GetNotOverlappingPointsWithBoundaryLines(boundariesAndFirstLayer, toposolid, planeTransformer);
    }

    /// <summary>
    /// Each kept surface point is also added to the tree, so a later surface point close to an
    /// earlier kept one is dropped too, not only ones close to the first layer.
    /// </summary>
    private IList<XYZ> GetBoundariesIncludingOnesFromFirstLayer(IList<XYZ> pointsInFirstLayer,
        Toposolid toposolid, PlaneTransformer planeTransformer)
    {
        var surfacePoints = GetSurfacePoints(toposolid, planeTransformer);
        var rTreeFirstLayerVertices = GetRTree(pointsInFirstLayer);

        var vertices = new List<XYZ>();
        foreach (var surfacePoint in surfacePoints)
        {
            var adjustedRectangle = GetAdjustedRectangle(surfacePoint, 0.0032808398950131233);
            // The rectangle query is a coarse box filter; the exact plan-distance test against
            // VertexTolerance decides.
            var anyVertexTooClose = rTreeFirstLayerVertices.Intersects(adjustedRectangle)
                .Any(vertex => IsVertexWithingElevationTolerance(surfacePoint, vertex,
                    document.Application.VertexTolerance));

            if (anyVertexTooClose)
            {
                continue;
            }

            rTreeFirstLayerVertices.Add(adjustedRectangle, surfacePoint);
            vertices.Add(surfacePoint);
        }

        return pointsInFirstLayer.Concat(vertices).ToList();
    }

    /// <summary>
    /// Compares plan positions only: (0,0,5) and (0,0,10) are at distance 0 and count as close
    /// whatever the tolerance.
    /// </summary>
    private bool IsVertexWithingElevationTolerance(XYZ a, XYZ b, double tolerance)
    {
        var xySlabVertex = a.SetElevation(0);
        var xyFirstLayerVertex = b.SetElevation(0);
        return xySlabVertex.DistanceTo(xyFirstLayerVertex) < tolerance;
    }

    private RTree<XYZ> GetRTree(IList<XYZ> pointList)
    {
        var tree = new RTree<XYZ>();
        foreach (var element in pointList)
        {
            var boxFromPoint = GetAdjustedRectangle(element, 0.0032808398950131233);
            tree.Add(boxFromPoint, element);
        }

        return tree;
    }

    /// <summary>
    /// Builds an XY box of point ± additionalUnits with a fixed Z range of 0..1, so every box
    /// shares one Z extent and queries act in 2D; e.g. (10,20) with 0.5 gives
    /// (9.5,19.5)-(10.5,20.5). Coordinates are cast to float.
    /// </summary>
    private Rectangle GetAdjustedRectangle(XYZ point, double additionalUnits = 0)
    {
        return new Rectangle((float)(point.X - additionalUnits), (float)(point.Y - additionalUnits),
            (float)(point.X + additionalUnits), (float)(point.Y + additionalUnits),
            0, 1);
    }

    private IList<XYZ> GetNotOverlappingPointsWithBoundaryLines(IList<XYZ> boundariesAndFirstLayer,
        Toposolid toposolid, PlaneTransformer planeTransformer)
    {
        var edgePoints = GetEdgePoints(toposolid, planeTransformer);
        return pointPathBuilder.BuildPath(edgePoints, boundariesAndFirstLayer, false, 1e-05);
    }

    public IList<XYZ> GetSplitPoints(Element selectedElement)
    {
        var toposolid = selectedElement as Toposolid;

        if (toposolid == null)
        {
            return new List<XYZ>();
        }

        SetupHelperMembers(selectedElement);

        // An invalid state reported by the validator yields an empty list rather than partial
        // points.
        if (!IsValid())
        {
            return new List<XYZ>();
        }

        var firstLayer = GetTopoVertices(toposolid);
        var checkedBoundaryVertices = GetGeneratedBoundaryVertices(toposolid);
        var checkedVertices = firstLayer.Concat(checkedBoundaryVertices).ToList();
        // Slab vertices and sampled edge points often coincide at corners, hence the distinct pass
        // over the combined list.
        var topoVertices = rTreeXyzComparer.InitialiseAndDistinct(checkedVertices, 0.0032808398950131233, true);
        return topoVertices;
    }

    private bool IsValid()
    {
        return validatable.IsValid();
    }

    private void SetupHelperMembers(Element selectedElement)
    {
        document = selectedElement.Document;
        resolution = document.Application.ShortCurveTolerance;
    }

    private IList<XYZ> GetSurfacePoints(Toposolid toposolid, PlaneTransformer planeTransformer)
    {
        if (planeTransformer == null)
        {
            return new List<XYZ>();
        }

        return topographyPointSource.GetSurfacePoints(toposolid)
            .Select(point => planeTransformer.Transform(point)).ToList();
    }

    private IList<XYZ> GetEdgePoints(Toposolid toposolid, PlaneTransformer planeTransformer)
    {
        if (planeTransformer == null)
        {
            return new List<XYZ>();
        }

        return topographyPointSource.GetEdgePoints(toposolid)
            .Select(point => planeTransformer.Transform(point)).ToList();
    }

    private IList<XYZ> GetTopoVertices(Toposolid toposolid)
    {
        return GetTopoSlabVertices(toposolid);
    }

    /// <summary>
    /// The first argument defines the polygon and the second is filtered; with no polygon points
    /// the second list is returned unchanged.
    /// </summary>
    private IList<XYZ> GetPointsInsideBoundary(IList<XYZ> boundaryPoints, IList<XYZ> points)
    {
        if (!boundaryPoints.Any())
        {
            return points;
        }

        var boundaryCurves = GetBoundaryCurves(boundaryPoints);
        var curveIndex = spatialIndexer.BuildCurveTree2(boundaryCurves, 0.001);
        return points.Where(point => IsPointInsideBoundaries(point, curveIndex)).ToList();
    }

    private bool IsPointInsideBoundaries(XYZ point, RTree<Curve> curveIndex)
    {
        // The point is flattened to elevation 0 to match the flattened boundary curves.
        return GeomUtils.IsPointInsideBoundaries(GeomUtils.SetElevation(point, 0), curveIndex, 11);
    }

    private IList<Curve> GetBoundaryCurves(IList<XYZ> points)
    {
        var flatPoints = points.Select(point => GeomUtils.SetElevation(point, 0)).ToList();
        // Merging at ShortCurveTolerance drops near-coincident points, which Line.CreateBound
        // rejects as too short.
        var distinctPoints = rTreeXyzComparer.InitialiseAndDistinct(flatPoints, resolution, true);
        var curves = new List<Curve>();
        for (var i = 0; i < distinctPoints.Count; i++)
        {
            var nextIndex = i == distinctPoints.Count - 1 ? 0 : i + 1;
            var line = Line.CreateBound(distinctPoints[i], distinctPoints[nextIndex]);
            curves.Add(line);
        }

        return curves;
    }

    private IList<XYZ> GetGeneratedBoundaryVertices(Toposolid toposolid)
    {
        var vertices = edgeProvider.GetEdges(toposolid)
            .Select(edge => edge.AsCurve())
            .SelectMany(curve => CurveToPoints(curve))
            .ToList();

        // Adjacent edges share end points, so samples are merged at 0.001.
        return rTreeXyzComparer.InitialiseAndDistinct(vertices, 0.001, true).ToList();
    }

    private IList<XYZ> CurveToPoints(Curve curve)
    {
        var line = curve as Line;
        if (line != null)
        {
            return LineToPoints(line);
        }

        return curve.Tessellate();
    }

    /// <summary>
    /// Lines shorter than the fixed threshold are tessellated; longer ones get 11 evenly spaced
    /// points, e.g. (0,0,0)-(10,0,0) gives x = 0,1,…,9 from the normalized evaluations plus the end
    /// point at x = 10.
    /// </summary>
    private IList<XYZ> LineToPoints(Line line)
    {
        if (line.Length < 5.74712643678161)
        {
            return line.Tessellate();
        }

        var points = Enumerable.Range(0, 10).Select(index => line.Evaluate(index / 10.0, true)).ToList();
        points.Add(line.GetEndPoint(1));
        return points;
    }

    private IList<XYZ> GetTopoSlabVertices(Toposolid toposolid)
    {
        // Unlike GetOutlinePoints this regenerates through the document field, so
        // SetupHelperMembers must have run.
        using var slabShapeEditor = toposolid.GetSlabShapeEditor();
        if (!slabShapeEditor.IsEnabled)
        {
            slabShapeEditor.Enable();
            document.Regenerate();
        }

        return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
            .Select(slabShapeVertex => slabShapeVertex.Position).ToList();
    }
}

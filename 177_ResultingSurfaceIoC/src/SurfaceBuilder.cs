/*
 * Builds triangulated surfaces in a Revit document from a list of hosted triangle sets.
 * BuildSurfaces runs one pass: it samples and host-processes the triangles of each set and refines
 * them. It then builds boundary curve loops, plus a rectangular frame around all triangle points.
 * Triangles and loops become SurfaceLoop faces through a tessellated element that is created and
 * then rolled back; the faces are triangulated and each result is filtered against the raw sampled
 * triangles. Initialize sets the shared fields document and sampledTriangles, which later steps
 * read, so the steps must run in the order BuildSurfaces calls them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceBuilder : ISurfaceBuilderBatch
{
    private readonly PointSampler pointSampler;
    private readonly ResultingSurfaceIoC.Entities.TopElementCleanerNS.ITopElementCleaner topElementCleaner;
    private readonly IEntityFactory entityFactory;
    private readonly TriangleFilter2 triangleFilter;
    private readonly ICurveLoopBuilder curveLoopBuilder;
    private readonly ISpatialIndexBuilder spatialIndexBuilder;
    private readonly ITriangleProcessor triangleProcessor;
    private readonly ITriangleRefiner triangleRefiner;
    private readonly IEnvTransformer transformer;
    private readonly ITriangulationService triangulationService;
    private readonly ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger;
    /// <summary>
    /// Set by Initialize from the active UI document at the start of every non-empty BuildSurfaces
    /// call; every Revit call in this class uses it.
    /// </summary>
    private Document document;
    private UIApplication uiApplication;
    /// <summary>
    /// Raw sampled triangles gathered across all sets during CollectTriangles and read afterwards
    /// by FilterAgainstSampled; Initialize replaces it with a fresh list on each call, so results
    /// from one call never leak into the next.
    /// </summary>
    private List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> sampledTriangles;
    /// <summary>
    /// Holds the curve loops from curveLoopBuilder as IRevitLine items; it is overwritten on each
    /// BuildBoundaryLoops call.
    /// </summary>
    private List<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> boundaryLines;
    public SurfaceBuilder(PointSampler pointSampler, ResultingSurfaceIoC.Entities.TopElementCleanerNS.ITopElementCleaner topElementCleaner, IEntityFactory entityFactory, TriangleFilter2 triangleFilter, ICurveLoopBuilder curveLoopBuilder, ISpatialIndexBuilder spatialIndexBuilder, ITriangleProcessor triangleProcessor, ITriangleRefiner triangleRefiner, IEnvTransformer transformer, ITriangulationService triangulationService, ResultingSurfaceIoC.Entities.NewLoggerNS.INewLogger logger)
    {
        this.pointSampler = pointSampler;
        this.topElementCleaner = topElementCleaner;
        this.entityFactory = entityFactory;
        this.triangleFilter = triangleFilter;
        this.curveLoopBuilder = curveLoopBuilder;
        this.spatialIndexBuilder = spatialIndexBuilder;
        this.triangleProcessor = triangleProcessor;
        this.triangleRefiner = triangleRefiner;
        this.transformer = transformer;
        this.triangulationService = triangulationService;
        this.logger = logger;
    }
    public IList<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> BuildSurfaces(SurfaceSelection selection, IList<HostedTriangleSet> hostedSets, SelectionResult selectionResult)
    {
        // An empty input returns an empty result before Initialize runs, so triangleProcessor is
        // neither started nor reset and the shared fields keep their previous values.
        if (!System.Linq.Enumerable.Any(hostedSets))
        {
            return new List<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>>();
        }

        try
        {
            Initialize(selection.GetUiApplication());
            // Must run before the boundary and filtering steps: it fills sampledTriangles and
            // yields the triangles whose points size the bounding frame.
            IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> surfaceList = CollectTriangles(selection, hostedSets);
            IList<CurveLoop> curveLoopList = BuildBoundaryLoops(hostedSets, selection, surfaceList);
            IList<SurfaceLoop> faceList = CreateFaces(surfaceList, curveLoopList);
            // ToList forces filtering here, inside the try, so every FilterAgainstSampled call
            // finishes before the finally block resets triangleProcessor.
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(Triangulate(faceList, curveLoopList), FilterAgainstSampled));
        }
        finally
        {
            // Runs even when a step throws, pairing with triangleProcessor.Run in Initialize.
            triangleProcessor.Reset();
        }
    }
    private IList<CurveLoop> BuildBoundaryLoops(IList<HostedTriangleSet> x, SurfaceSelection y, IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> z)
    {
        // Gets one nested line list per hosted set, in input order, and passes them all to the
        // curve loop builder together.
        List<IList<IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine>>> levelLines = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(x, level => GetLevelLines(level, y)));
        boundaryLines = System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.Cast<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>(
                curveLoopBuilder.BuildCurveLoops(document, levelLines, false)
            )
        );
        // Each chained item is cast to EnvLine; an item of any other type makes the cast throw
        // InvalidCastException.
        List<IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine>> chainedLines = System.Linq.Enumerable.ToList<IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine>>(
            System.Linq.Enumerable.Select(
                new GeometryHelpers().ChainLines(boundaryLines),
                static d => System.Linq.Enumerable.ToList(
                    System.Linq.Enumerable.Select(d, static c => (ResultingSurfaceIoC.Entities.LineNS.EnvLine)c)
                )
            )
        );
        // The frame chain is added last, each chain becomes a CurveLoop, and only loops that pass
        // both IsLoopUsable and IsLoopValid are kept.
        return System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.Where(
            System.Linq.Enumerable.Where(
                System.Linq.Enumerable.Select(AddBoundingFrame(chainedLines, z), CreateCurveLoop), IsLoopUsable), IsLoopValid));
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> CollectTriangles(SurfaceSelection x, IList<HostedTriangleSet> y)
    {
        // The inner ToList calls run CollectLevelTriangles for each set in order, so
        // sampledTriangles is filled set by set before the flattened list is refined.
        List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> triangles =
            System.Linq.Enumerable.ToList(
                System.Linq.Enumerable.SelectMany(
                    System.Linq.Enumerable.
                        ToList(
                            System.Linq.Enumerable.
                                Select(
                                    y,
                                    (HostedTriangleSet levelParameters, int index) => System.Linq.Enumerable.ToList(CollectLevelTriangles(levelParameters, x))
                                )
                        ), static list => list));
        // Refines all sets together with a tolerance of 1e-05 rather than set by set.
        return RefineTriangles(triangles, 1e-05);
    }
    private IEnumerable<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> CollectLevelTriangles(HostedTriangleSet x, SurfaceSelection y)
    {
        IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> triangles = SampleTriangles(x, y);
        // Stores the triangles before host processing, so the final filter compares results with
        // what was sampled, not with what was processed.
        sampledTriangles.AddRange(triangles);
        return ProcessHostTriangles(triangles, x.GetHostElementId());
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> SampleTriangles(HostedTriangleSet x, SurfaceSelection y)
    {
        // A triangle is kept only if both IsTriangleUsable and IsTriangleValid accept it.
        return
            System.Linq.Enumerable.ToList(
                System.Linq.Enumerable.
                    Where(
                        System.Linq.Enumerable.Where(
                            pointSampler.GetTriangles(document, x, y, 1, 1), IsTriangleUsable
                        ), IsTriangleValid
                    )
            );
    }
    private IList<SurfaceLoop> CreateFaces(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, IList<CurveLoop> y)
    {
        // A factor of 1 leaves the loops, triangles and faces unchanged, because each Scale helper
        // returns its input when the factor is within 1e-05 of 1.
        IList<CurveLoop> scaledLoops = ScaleLoops(y, 1);
        IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> scaledTriangles = ScaleTriangles(x, 1);
        IList<SurfaceLoop> faces = CreateFacesInSubTransaction(scaledTriangles, scaledLoops);
        return ScaleFaces(faces, 1);
    }
    private IList<CurveLoop> ScaleLoops(IList<CurveLoop> x, double y)
    {
        // Example: with y = 1, Math.Abs(0) < 1e-05 holds and the same list instance is returned
        // without copying.
        return Math.Abs(y - 1) < 1e-05 ? x : System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.Select(x, 
                d => ScaleLoop(d, y)
                ));
    }
    private CurveLoop ScaleLoop(CurveLoop x, double y)
    {
        // Only straight Line segments are kept; any other curve in the loop is dropped before
        // scaling, so a loop with arcs may come back with gaps.
        List<Line> lines = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Line>(System.Linq.Enumerable.Where(x, static c => c is Line)));
        return CurveLoop.Create(System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<Curve>(transformer.Scale(lines, y))));
    }
    private IList<IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>> Triangulate(IList<SurfaceLoop> x, IList<CurveLoop> y)
    {
        // The loop lines passed to healing exclude the last loop; see GetLoopLines.
        IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> z = GetLoopLines(y);
        return triangulationService.HealSourceTree(document, x, z);
    }
    private IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> GetLoopLines(IList<CurveLoop> x)
    {
        // Take(x.Count - 1) drops the last loop. The frame chain was appended last, so when it
        // survives the filters it is the loop excluded. For an empty list the count is -1 and Take
        // returns nothing.
        return System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.Cast<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>(
                System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.SelectMany(
                        System.Linq.Enumerable.Take(x, x.Count - 1), static d => d), static d => (ResultingSurfaceIoC.Entities.LineNS.EnvLine)d)));
    }
    private IList<SurfaceLoop> ScaleFaces(IList<SurfaceLoop> x, double y)
    {
        // Same tolerance rule as ScaleLoops: a factor within 1e-05 of 1 returns the input list
        // unchanged.
        return Math.Abs(y - 1) < 1e-05 ? x : System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(x, d => ScaleFace(d, y)));
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> ScaleTriangles(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, double y)
    {
        return Math.Abs(y - 1) < 1e-05 ? x : transformer.Scale(x, y);
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> ProcessHostTriangles(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, ElementId y)
    {
        return triangleProcessor.ProcessTriangles(x, y);
    }
    private IList<IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine>> AddBoundingFrame(List<IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine>> x, IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> y)
    {
        // Collects the points of every triangle so the frame encloses the whole sampled surface;
        // 0.001 is passed to the bounds computation as given.
        List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> z = System.Linq.Enumerable.ToList(System.Linq.Enumerable.SelectMany(y, GetTrianglePoints));
        RTree.Rectangle bounds = spatialIndexBuilder.ComputeBounds(z, 0.001, false);
        IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine> frame = CreateFrameLines(bounds);
        return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Append(x, frame));
    }
    private IList<ResultingSurfaceIoC.Entities.LineNS.EnvLine> CreateFrameLines(RTree.Rectangle x)
    {
        // Dimension 0 of the rectangle gives the X range and dimension 1 the Y range; the frame is
        // built flat at Z = 0.
        double minX = x.@get(0).Value.min;
        double minY = x.@get(1).Value.min;
        double maxX = x.@get(0).Value.max;
        double maxY = x.@get(1).Value.max;
        List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> corners = new()
        {
            new(minX, minY, 0),
            new(maxX, minY, 0),
            new(maxX, maxY, 0),
            new(minX, maxY, 0)
        };
        // The centroid is the mean of the four corners. Example: X 0..10 and Y 0..4 give (5, 2,
        // 0), and each corner is then scaled about that point.
        ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint centroid = System.Linq.Enumerable.Aggregate(corners, static (a, b) => a + b) / corners.Count;
        List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint> framePoints = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(corners, point => ScaleAroundCentroid(point, centroid)));
        List<ResultingSurfaceIoC.Entities.LineNS.EnvLine> lines = new List<ResultingSurfaceIoC.Entities.LineNS.EnvLine>();

        for (int z = 0; z < framePoints.Count; z++)
        {
            ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint start = framePoints[z];
            // The last corner wraps to index 0, closing the rectangle with four lines, the last
            // running from (minX, maxY) back to (minX, minY).
            int next = z == corners.Count - 1 ? 0 : z + 1;
            ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint end = framePoints[next];
            lines.Add(new ResultingSurfaceIoC.Entities.LineNS.EnvLine(start, end));
        }

        return lines;
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> RefineTriangles(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, double y)
    {
        return triangleRefiner.Refine(x, y, true);
    }
    private IList<SurfaceLoop> CreateFacesInSubTransaction(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, IList<CurveLoop> y)
    {
        using (SubTransaction subTransaction = new(document))
        {
            // Revit only starts a SubTransaction inside an already open Transaction, so the caller
            // must have one open on this document.
            _ = subTransaction.Start();
            IList<SurfaceLoop> faces = ExportFaces(x, y);
            // The sub-transaction is always rolled back, so the tessellated element made in
            // ExportFaces never stays in the document; only the SurfaceLoop list gathered before
            // the rollback is returned.
            _ = subTransaction.RollBack();

            return faces;
        }
    }
    private IList<SurfaceLoop> ExportFaces(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, IList<CurveLoop> y)
    {
        // The element is created and exported inside the sub-transaction started by
        // CreateFacesInSubTransaction, which later rolls it back.
        ElementId elementId = CreateTessellatedElement(x);
        // The exported string is the only link between the temporary element and the SurfaceLoop
        // list, so the faces are built before the rollback removes the element.
        string exportData = topElementCleaner.ExportIds(document, new List<ElementId> { elementId }, y, string.Empty);
        return entityFactory.CreateEntities(document, exportData);
    }
    private ElementId CreateTessellatedElement(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x)
    {
        ElementId elementId = new GeometryHelpers().CreateMeshShape(document, x);
        // Regenerate updates the document after the mesh shape is added and before ExportIds reads
        // it.
        document.Regenerate();
        return elementId;
    }
    private void Initialize(UIApplication x)
    {
        uiApplication = x;
        document = x.ActiveUIDocument.Document;
        // Starts the triangle processor with the UI application; BuildSurfaces always resets it in
        // its finally block.
        triangleProcessor.Run(x);
        sampledTriangles = new List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle>();
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> FilterTriangles(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> x, IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> y)
    {
        // Each sampled triangle goes through PrepareTriangle, and only those passing
        // PassesTriangleTest are compared with the triangulated set in BuildValidatedSurface.
        List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> z = System.Linq.Enumerable.ToList(
            System.Linq.Enumerable.Where(
                System.Linq.Enumerable.Select(y, PrepareTriangle), PassesTriangleTest));
        return triangleFilter.BuildValidatedSurface(document, x, z);
    }
    private IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> FilterAgainstSampled(IList<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> value)
    {
        // Called once per triangulated group, always against the same sampledTriangles list from
        // the current BuildSurfaces call.
        return FilterTriangles(value, sampledTriangles);
    }
}

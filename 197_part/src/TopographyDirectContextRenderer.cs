/*
 * Keeps a Revit DirectContext3D rendering of a constrained Delaunay terrain in step with the
 * triangulation, and slices it into GPU-sized buffers per view. UpdateTriangulation converts the
 * triangulation into vertex, triangle, edge, contour ("isogyp") and optional slope or elevation
 * analysis data, and reuses entries keyed by geometry so unchanged pieces survive. Each update
 * sets a per-buffer flag in bufferVisibilty, and GetBuffersForView later consumes those flags,
 * rebuilds only the flagged MultiCachedBuffer sets and pushes them into every view's
 * ViewCategoryColors. For analysis modes, terrain triangles are first cut by boundary curves into
 * inner and outer pieces, and the cut is cached until the curves change. Entries in lockedBuffers
 * stop individual buffers from being updated.
 */
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;
using CurveDrawerNS.Entities;
using MeshProcessing.CGAL;
using CGALDotNetGeometry.Shapes;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.IoC.UseCaseInterface.PublicAlignerNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using ResultingSurfaceIoC.IoCContainerParameters;
using ResultingSurfaceIoC.PublicClassesNS.MeshCutterNS;
using Autodesk.Revit.DB.Visual;
using CGALDotNet.Triangulations;
using CGALDotNetGeometry.Numerics;
using Microsoft.Practices.Unity;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ResultingSurfaceIoC.PublicClassesNS.RevitApi;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;
using Application = UltimateTopographyEditTool.Application;
using Color = Autodesk.Revit.DB.Color;
using Curve = Autodesk.Revit.DB.Curve;
using View = Autodesk.Revit.DB.View;
using Triangle2d = CGALDotNetGeometry.Shapes.Triangle2d;
using Triangle3d = CGALDotNetGeometry.Shapes.Triangle3d;

internal sealed class TopographyDirectContextRenderer
{
    /// <summary>
    /// Contour value ranges from RecomputeIsoGyps; while null, UpdateIsoGypsData builds no contour
    /// data at all.
    /// </summary>
    private IList<ValueRange> isogypRanges;
    /// <summary>
    /// Despite the name these are dirty flags: an update sets one to true, and
    /// CheckBufferVisibility rebuilds that buffer and resets the flag to false.
    /// </summary>
    private readonly Dictionary<BufferType, bool> bufferVisibilty;
    /// <summary>
    /// A true entry makes the matching update method return at once, leaving that buffer's data as
    /// it was; BufferType.Triangle also gates the slope and elevation analysis data.
    /// </summary>
    private readonly Dictionary<BufferType, bool> lockedBuffers;
    private AnalysType analyseType;
    private bool elevationRangeChanged;
    private bool slopeRangeChanged;
    /// <summary>
    /// Per-view render state keyed by view id, filled lazily by AddVisuals; every rebuild in
    /// CheckBufferVisibility is pushed into all entries.
    /// </summary>
    private Dictionary<ElementId, ViewCategoryColors> VisualsContainer;
    private MultiCachedBuffer triangleSlopCachedBuffer;
    private MultiCachedBuffer triangleElevationCachedBuffer;
    private readonly Document document;
    private bool analysesFlag;
    private readonly ISpatialIndexBuilder spatialIndexBuilder;
    private readonly BoundaryCurveSource boundaryCurveSource;
    private readonly CurveListComparer curveListComparer;
    private Action<IList<XYZ>> pointsChanged;
    /// <summary>
    /// Surface vertices keyed by 2D position, with Z set to the terrain elevation; its enumeration
    /// order defines pointIndices.
    /// </summary>
    private readonly Dictionary<Point2d, VertexPosition> meshVertexBufferData;
    /// <summary>
    /// Same keys as meshVertexBufferData but lifted 0.01 above the surface, so edge lines draw over
    /// the shaded triangles.
    /// </summary>
    private readonly Dictionary<Point2d, VertexPosition> edgeBufferData;
    /// <summary>
    /// Position of each vertex within meshVertexBufferData's enumeration; triangle and edge
    /// primitives store these numbers as vertex indices.
    /// </summary>
    private Dictionary<Point2d, int> pointIndices;
    private readonly Dictionary<Triangle2d, IndexTriangle> meshTriangleBufferData;
    private readonly Dictionary<Triangle3d, IsogypTriangleBuffer> isoGypsBufferData;
    private readonly Dictionary<EdgeKey, IndexLine> edgeLineBufferData;
    private readonly Dictionary<AnalysType, EnvRangeSchema> analysisRangeSchema;
    private readonly Dictionary<Triangle3d, SlopeTriangleState> triangleWithDistanceToTopographyBufferData;
    private readonly Dictionary<Triangle3d, TriangleMeshBuilder> triangleElevationBufferData;
    /// <summary>
    /// Cached boundary cut of each terrain triangle into pieces inside and outside the boundary
    /// loops; it is reused until the boundary curves change.
    /// </summary>
    private readonly Dictionary<Triangle3d, (IList<Triangle3d> inner, IList<Triangle3d> outer)> boundarySplitTriangles;
    private IList<VisualisationData> visualData;
    private IList<VisualisationData> edgeVisualData;
    private IList<(BuiltInCategory category, IList<VisualisationData> data)> isogypsData;
    private ElementId ifcView;
    private ElementId walkView;
    /// <summary>
    /// Boundary curves seen on the previous split, compared against the current ones to decide
    /// whether every cached cut must be thrown away.
    /// </summary>
    private IList<Curve> lastBoundaryCurves;

    /// <summary>
    /// Adds a handler without a lock: it reads the delegate, builds the combined one and swaps it
    /// in with CompareExchange, and it retries if another thread replaced the field between the
    /// read and the swap.
    /// </summary>
    public void SubscribePointsChanged(Action<IList<XYZ>> a)
    {
        Action<IList<XYZ>> action = pointsChanged;
        Action<IList<XYZ>> comparand;
        do
        {
            comparand = action;
            Action<IList<XYZ>> value = (Action<IList<XYZ>>) Delegate.Combine(comparand, a);
            action = Interlocked.CompareExchange(ref pointsChanged, value, comparand);
        }
        while ((object) action != (object) comparand);
    }

    /// <summary>
    /// Removes a handler with the same compare-and-swap retry loop as SubscribePointsChanged, so a
    /// concurrent subscribe is not lost.
    /// </summary>
    public void UnsubscribePointsChanged(Action<IList<XYZ>> a)
    {
        Action<IList<XYZ>> action = pointsChanged;
        Action<IList<XYZ>> comparand;
        do
        {
            comparand = action;
            Action<IList<XYZ>> value = (Action<IList<XYZ>>) Delegate.Remove(comparand, a);
            action = Interlocked.CompareExchange(ref pointsChanged, value, comparand);
        }
        while ((object) action != (object) comparand);
    }

    /// <summary>
    /// UpdateVertexBufferData must run first, because it rebuilds pointIndices, which the triangle
    /// and edge updates look up for every corner; a missing key there would throw.
    /// </summary>
    public void UpdateTriangulation(ConstrainedDelaunayTriangulation delaunayTin)
    {
        IList<Triangle2d> initialTriangles = CalcTrianglesInVisualization(delaunayTin);
        IList<EdgeKey> edgeData = GetEdgesInVisualization(initialTriangles);
        IList<Triangle3d> triangleWithDistanceToTerrain = Get3DTrianglesForVisualisation(delaunayTin, initialTriangles);

        UpdateVertexBufferData(delaunayTin);
        UpdateTriangleBufferData(initialTriangles);
        UpdateEdgeBufferData(edgeData);
        UpdateIsoGypsData(triangleWithDistanceToTerrain);
        UpdateAnalysisTriangles(triangleWithDistanceToTerrain);
    }

    /// <summary>
    /// Boundary splitting and analysis colouring run only in Slope or Elevation mode; in any other
    /// mode the analysis dictionaries are left untouched.
    /// </summary>
    private void UpdateAnalysisTriangles(IList<Triangle3d> triangles)
    {
        if (analyseType != AnalysType.Slope && analyseType != AnalysType.Elevation)
        {
            return;
        }

        UpdateBoundarySplits(triangles);
        // Pieces inside the boundary are used as a set for membership tests, while all pieces,
        // inner and outer, become the triangles to colour.
        HashSet<Triangle3d> innerTriangles = boundarySplitTriangles.SelectMany(x => x.Value.inner).ToHashSet();
        List<Triangle3d> splitTriangles = boundarySplitTriangles.SelectMany(x => x.Value.inner.Concat(x.Value.outer)).ToList();

        if (analyseType == AnalysType.Slope)
        {
            CreateTriangleSlopDistanceBufferData(splitTriangles, innerTriangles);
        }

        if (analyseType == AnalysType.Elevation)
        {
            CreateTriangleElevationBufferData(splitTriangles, innerTriangles);
        }
    }

    /// <summary>
    /// New triangles are split first, and then cut entries for triangles that no longer exist in
    /// the triangulation are dropped.
    /// </summary>
    private void UpdateBoundarySplits(IList<Triangle3d> triangles)
    {
        SplitTrianglesAtBoundary(triangles);
        RemoveOutdatedSplits(triangles);
    }

    private void RemoveOutdatedSplits(IList<Triangle3d> triangles)
    {
        HashSet<Triangle3d> currentTriangles = triangles.ToHashSet();
        foreach (Triangle3d triangle in boundarySplitTriangles.Select(x => x.Key).Where(x => !currentTriangles.Contains(x)).ToList())
        {
            boundarySplitTriangles.Remove(triangle);
        }
    }

    /// <summary>
    /// lastBoundaryCurves is overwritten only after GetTrianglesToSplit has compared against it, so
    /// the comparison always sees the previous call's curves.
    /// </summary>
    private void SplitTrianglesAtBoundary(IList<Triangle3d> triangles)
    {
        IList<Curve> boundaryCurves = boundaryCurveSource.GetBoundaryCurves();
        IList<Triangle3d> trianglesToSplit = GetTrianglesToSplit(triangles, boundaryCurves);
        lastBoundaryCurves = boundaryCurves.ToList();
        if (!trianglesToSplit.Any())
        {
            return;
        }

        // The curves are grouped into loops before cutting, and each loop is handed to the mesh
        // cutter as one border.
        IList<IList<Curve>> orderedCurves = GeomUtils.OrderCurves2(boundaryCurves);
        (IList<Triangle3d> innerPieces, IList<Triangle3d> outerPieces) = CutTrianglesWithBorders(trianglesToSplit, orderedCurves);
        Dictionary<Triangle3d, IList<Triangle3d>> innerByTriangle = AssignPiecesToTriangles(trianglesToSplit, innerPieces);
        Dictionary<Triangle3d, IList<Triangle3d>> outerByTriangle = AssignPiecesToTriangles(trianglesToSplit, outerPieces);
        StoreSplits(trianglesToSplit, innerByTriangle, outerByTriangle);
    }

    /// <summary>
    /// Changed boundary curves invalidate every cached cut, so all triangles are split again;
    /// otherwise only triangles without a cached cut are split.
    /// </summary>
    private IList<Triangle3d> GetTrianglesToSplit(IList<Triangle3d> triangles, IList<Curve> boundaryCurves)
    {
        if (!AreCurvesEqual(boundaryCurves, lastBoundaryCurves))
        {
            return ResetSplits(triangles);
        }

        return GetUnsplitTriangles(triangles);
    }

    private IList<Triangle3d> ResetSplits(IList<Triangle3d> triangles)
    {
        boundarySplitTriangles.Clear();
        return triangles.ToList();
    }

    private IList<Triangle3d> GetUnsplitTriangles(IList<Triangle3d> triangles)
    {
        return triangles.Where(IsOfInterest).ToList();
    }

    private bool AreCurvesEqual(IList<Curve> curves, IList<Curve> otherCurves)
    {
        return curveListComparer.AreEqual(curves, otherCurves);
    }

    /// <summary>
    /// Every triangle gets an entry, even an empty one, because AssignPiecesToTriangles builds both
    /// dictionaries from the same triangle list.
    /// </summary>
    private void StoreSplits(IList<Triangle3d> triangles, Dictionary<Triangle3d, IList<Triangle3d>> innerByTriangle, Dictionary<Triangle3d, IList<Triangle3d>> outerByTriangle)
    {
        foreach (Triangle3d triangle in triangles)
        {
            boundarySplitTriangles[triangle] = (innerByTriangle[triangle], outerByTriangle[triangle]);
        }
    }

    /// <summary>
    /// Maps each cut piece back to its source triangle: candidates come from an R-tree bounds
    /// query, and a piece belongs to the triangle whose flattened outline contains the piece's
    /// centroid.
    /// </summary>
    private Dictionary<Triangle3d, IList<Triangle3d>> AssignPiecesToTriangles(IList<Triangle3d> triangles, IList<Triangle3d> pieces)
    {
        RTree.RTree<Triangle3d> pieceTree = BuildTriangleTree(pieces);
        Dictionary<Triangle3d, IList<Triangle3d>> piecesByTriangle = triangles.ToDictionary(x => x, x => (IList<Triangle3d>) new List<Triangle3d>());

        foreach (Triangle3d triangle in triangles)
        {
            RTree.Rectangle bounds = spatialIndexBuilder.Triangle3dBounds(triangle);
            List<XYZ> cornerPoints = new List<XYZ>() { ToFlatXyz(triangle.A), ToFlatXyz(triangle.B), ToFlatXyz(triangle.C) };
            List<Triangle3d> containedPieces = pieceTree.Intersects(bounds).Where(piece => IsCentroidInside(cornerPoints, piece)).ToList();
            // Assigned pieces are deleted from the tree, so a piece can go to at most one triangle
            // even when neighbouring triangle bounds overlap it; a piece whose centroid lies in no
            // triangle is dropped.
            foreach (Triangle3d piece in containedPieces)
            {
                pieceTree.Delete(spatialIndexBuilder.Triangle3dBounds(piece), piece);
            }

            piecesByTriangle[triangle] = containedPieces;
        }

        return piecesByTriangle;
    }

    /// <summary>
    /// Drops Z so that containment is tested in plan, which matches the 2D triangulation.
    /// </summary>
    private XYZ ToFlatXyz(Point3d point)
    {
        return new XYZ(point.x, point.y, 0d);
    }

    private bool IsCentroidInside(IList<XYZ> polygon, Triangle3d triangle)
    {
        XYZ centroid = ToFlatXyz((triangle.A + triangle.B + triangle.C) / 3d);
        return IsInsidePolygon(polygon, centroid);
    }

    /// <summary>
    /// Convex test: the cross product of each edge with the point has the same sign for every edge
    /// only if the point lies strictly inside; a point on an edge yields a zero sign, making two
    /// distinct values, and counts as outside. For the triangle (0,0),(1,0),(0,1) and point
    /// (0.2,0.2) all three products are positive, so the result is true.
    /// </summary>
    private bool IsInsidePolygon(IList<XYZ> polygon, XYZ point)
    {
        return polygon
            .Select((corner, index) =>
            {
                XYZ next = polygon[(index + 1) % polygon.Count];
                return (next.X - corner.X) * (point.Y - corner.Y) - (next.Y - corner.Y) * (point.X - corner.X);
            })
            .Select(x => Math.Sign(x))
            .Distinct()
            .Count() == 1;
    }

    private RTree.RTree<Triangle3d> BuildTriangleTree(IList<Triangle3d> triangles)
    {
        RTree.RTree<Triangle3d> tree = new RTree.RTree<Triangle3d>();
        foreach (Triangle3d triangle in triangles)
        {
            RTree.Rectangle bounds = spatialIndexBuilder.Triangle3dBounds(triangle);
            tree.Add(bounds, triangle);
        }

        return tree;
    }

    /// <summary>
    /// With no boundary loops nothing is cut: every triangle counts as inner and the outer list is
    /// empty.
    /// </summary>
    private (IList<Triangle3d> inner, IList<Triangle3d> outer) CutTrianglesWithBorders(IList<Triangle3d> triangles, IList<IList<Curve>> curveLoops)
    {
        if (!curveLoops.Any())
        {
            return (triangles.ToList(), new List<Triangle3d>());
        }

        List<IList<Curve>> loops = curveLoops.ToList();
        List<IList<XYZ>> trianglePoints = triangles
            .Select(t => (IList<XYZ>) new List<XYZ>()
            {
                // Corners keep their elevation here, unlike the flattened points used for the
                // centroid tests.
                new XYZ(t.A.x, t.A.y, t.A.z),
                new XYZ(t.B.x, t.B.y, t.B.z),
                new XYZ(t.C.x, t.C.y, t.C.z)
            })
            .ToList();

        (IList<IList<XYZ>> innerPoints, IList<IList<XYZ>> outerPoints) = MeshCutProvider.GetInstance().CutTrianglesWithBorders(document, trianglePoints, loops);
        // Each returned point list is read as one triangle from its first three points.
        return (ToTriangles(innerPoints), ToTriangles(outerPoints));
    }

    private IList<Triangle3d> ToTriangles(IList<IList<XYZ>> trianglePoints)
    {
        return trianglePoints
            .Select(Get3Dpoints)
            .Select(points => new Triangle3d(points[0], points[1], points[2]))
            .ToList();
    }

    private Point3d Get3dPoint(XYZ point)
    {
        return new Point3d(point.X, point.Y, point.Z);
    }

    /// <summary>
    /// Keeps one SlopeTriangleState per cut piece, replacing an entry only when the piece is new or
    /// has moved across the boundary, and then removing entries for pieces that no longer exist.
    /// </summary>
    private void CreateTriangleSlopDistanceBufferData(IList<Triangle3d> triangles, HashSet<Triangle3d> innerTriangles)
    {
        if (lockedBuffers[BufferType.Triangle])
        {
            return;
        }

        bool hasChanged = false;
        // Indexing requires a Slope key in the dictionary, but its value may be null, in which
        // case new states are stored without line colours.
        EnvRangeSchema range = analysisRangeSchema[AnalysType.Slope];
        foreach (Triangle3d triangle in triangles)
        {
            bool isInside = innerTriangles.Contains(triangle);
            if (triangleWithDistanceToTopographyBufferData.TryGetValue(triangle, out SlopeTriangleState existing) && existing.IsInside() == isInside)
            {
                continue;
            }

            hasChanged = true;
            // The second argument is passed as -1 for every new state; its meaning lies inside
            // SlopeTriangleState.
            SlopeTriangleState state = new SlopeTriangleState(triangle, -1, isInside);
            if (range != null)
            {
                state.UpdateLineColor(range);
            }

            triangleWithDistanceToTopographyBufferData[triangle] = state;
        }

        HashSet<Triangle3d> currentTriangles = triangles.ToHashSet();
        List<Triangle3d> outdatedTriangles = triangleWithDistanceToTopographyBufferData
            .Select(x => x.Key)
            .Where(x => !currentTriangles.Contains(x))
            .ToList();
        bool hasRemoved = ListExtensions.HasItems(outdatedTriangles);
        foreach (Triangle3d triangle in outdatedTriangles)
        {
            triangleWithDistanceToTopographyBufferData.Remove(triangle);
        }

        // Because & binds tighter than ||, the flag is set whenever something was added, replaced
        // or removed, or the range schema changed, and a flag that is already true stays true.
        bool needsRebuild = hasChanged | hasRemoved || slopeRangeChanged;
        if (!bufferVisibilty[BufferType.SlopeTriangles] & needsRebuild || slopeRangeChanged)
        {
            bufferVisibilty[BufferType.SlopeTriangles] = true;
        }
    }

    /// <summary>
    /// Mirrors the slope method for the elevation mode: builders are reused when their inside flag
    /// matches, rebuilt otherwise, and removed once their piece is gone.
    /// </summary>
    private void CreateTriangleElevationBufferData(IList<Triangle3d> triangles, HashSet<Triangle3d> innerTriangles)
    {
        if (lockedBuffers[BufferType.Triangle])
        {
            return;
        }

        bool hasChanged = false;
        EnvRangeSchema range = analysisRangeSchema[AnalysType.Elevation];
        foreach (Triangle3d triangle in triangles)
        {
            bool isInside = innerTriangles.Contains(triangle);
            // UsesRangeSchema is compared against the inside flag the builder was created with, so
            // a piece crossing the boundary gets a new builder.
            if (triangleElevationBufferData.TryGetValue(triangle, out TriangleMeshBuilder existing) && existing.UsesRangeSchema() == isInside)
            {
                continue;
            }

            hasChanged = true;
            TriangleMeshBuilder builder = new TriangleMeshBuilder(triangle, 0, isInside);
            if (range != null)
            {
                builder.BuildFromSchema(range);
            }

            triangleElevationBufferData[triangle] = builder;
        }

        HashSet<Triangle3d> currentTriangles = triangles.ToHashSet();
        List<Triangle3d> outdatedTriangles = triangleElevationBufferData
            .Select(x => x.Key)
            .Where(x => !currentTriangles.Contains(x))
            .ToList();
        bool hasRemoved = ListExtensions.HasItems(outdatedTriangles);
        foreach (Triangle3d triangle in outdatedTriangles)
        {
            triangleElevationBufferData.Remove(triangle);
        }

        bool needsRebuild = hasChanged | hasRemoved || elevationRangeChanged;
        if (!bufferVisibilty[BufferType.ElevationTriangles] & needsRebuild || elevationRangeChanged)
        {
            bufferVisibilty[BufferType.ElevationTriangles] = true;
        }
    }

    /// <summary>
    /// Lifts each 2D triangle into 3D by looking up the terrain elevation at each of its three
    /// corners; the array has one slot per triangle in the triangulation, the same count
    /// CalcTrianglesInVisualization copies out.
    /// </summary>
    private IList<Triangle3d> Get3DTrianglesForVisualisation(ConstrainedDelaunayTriangulation delaunayTin, IList<Triangle2d> initialTriangles)
    {
        Triangle3d[] triangles = new Triangle3d[delaunayTin.CDT.TriangleCount];
        for (int i = 0; i < initialTriangles.Count; i++)
        {
            Triangle2d triangle = initialTriangles[i];
            Point3d a = new Point3d(triangle.A.x, triangle.A.y, delaunayTin.GetElevation(triangle.A));
            Point3d b = new Point3d(triangle.B.x, triangle.B.y, delaunayTin.GetElevation(triangle.B));
            Point3d c = new Point3d(triangle.C.x, triangle.C.y, delaunayTin.GetElevation(triangle.C));
            triangles[i] = new Triangle3d(a, b, c);
        }

        return triangles;
    }

    /// <summary>
    /// Emits three edges per triangle, so an edge shared by two triangles appears twice;
    /// UpdateEdgeBufferData collapses these duplicates through a HashSet, as far as EdgeKey
    /// equality matches them.
    /// </summary>
    private IList<EdgeKey> GetEdgesInVisualization(IList<Triangle2d> initialTriangles)
    {
        EdgeKey[] edges = new EdgeKey[initialTriangles.Count * 3];
        for (int i = 0; i < initialTriangles.Count; i++)
        {
            Triangle2d triangle = initialTriangles[i];
            edges[3 * i] = new EdgeKey(triangle.A, triangle.B);
            edges[3 * i + 1] = new EdgeKey(triangle.A, triangle.C);
            edges[3 * i + 2] = new EdgeKey(triangle.B, triangle.C);
        }

        return edges;
    }

    private void UpdateEdgeBufferData(IList<EdgeKey> edgeData)
    {
        if (lockedBuffers[BufferType.Edge])
        {
            return;
        }

        HashSet<EdgeKey> edges = new HashSet<EdgeKey>(edgeData);
        foreach (EdgeKey edge in edges)
        {
            // Existing IndexLine objects are updated in place rather than replaced, so their
            // indices follow the renumbering done in pointIndices.
            bool exists = edgeLineBufferData.TryGetValue(edge, out IndexLine existing);
            IndexLine line = exists ? existing : new IndexLine(0, 0);
            if (!exists)
            {
                edgeLineBufferData.Add(edge, line);
            }

            int index0 = pointIndices[edge.Start];
            if (line.Index0 != index0)
            {
                line.Index0 = index0;
            }

            int index1 = pointIndices[edge.End];
            if (line.Index1 != index1)
            {
                line.Index1 = index1;
            }
        }

        foreach (EdgeKey edge in edgeLineBufferData.Select(x => x.Key).Where(x => !edges.Contains(x)).ToList())
        {
            edgeLineBufferData.Remove(edge);
        }

        // The edge buffer is always flagged for rebuild, even when no edge changed, because vertex
        // indices may have shifted.
        bufferVisibilty[BufferType.Edge] = true;
    }

    private IList<Triangle2d> CalcTrianglesInVisualization(ConstrainedDelaunayTriangulation delaunayTin)
    {
        Triangle2d[] triangles = new Triangle2d[delaunayTin.CDT.TriangleCount];
        delaunayTin.CDT.GetTriangles(triangles, delaunayTin.CDT.TriangleCount);
        return triangles;
    }

    /// <summary>
    /// Brings both vertex dictionaries in line with the triangulation, rebuilds pointIndices and
    /// raises pointsChanged when a vertex was added, removed or moved in height.
    /// </summary>
    private void UpdateVertexBufferData(ConstrainedDelaunayTriangulation delaunayTin)
    {
        bool hasAdded = false;
        bool hasRemoved = false;
        bool hasMoved = false;
        TriVertex2[] vertices = new TriVertex2[delaunayTin.CDT.VertexCount];
        delaunayTin.CDT.GetVertices(vertices, delaunayTin.CDT.VertexCount);

        foreach (TriVertex2 vertex in vertices)
        {
            if (!meshVertexBufferData.ContainsKey(vertex.Point))
            {
                hasAdded = true;
                // A new vertex starts at XYZ.Zero, so its previous Z reads as 0 and any elevation
                // beyond the tolerance also marks it as moved.
                meshVertexBufferData.Add(vertex.Point, new VertexPosition(XYZ.Zero));
            }

            double previousElevation = meshVertexBufferData[vertex.Point].Position.Z;
            double elevation = delaunayTin.GetElevation(vertex.Point);
            if (!hasMoved)
            {
                // Only the first vertex that moves by more than 1e-05 sets the flag; once it is
                // set, later comparisons are skipped.
                hasMoved = Math.Abs(previousElevation - elevation) > 1e-05;
            }

            meshVertexBufferData[vertex.Point].Position = new XYZ(vertex.Point.x, vertex.Point.y, elevation);
            if (!edgeBufferData.ContainsKey(vertex.Point))
            {
                edgeBufferData.Add(vertex.Point, new VertexPosition(XYZ.Zero));
            }

            edgeBufferData[vertex.Point].Position = new XYZ(vertex.Point.x, vertex.Point.y, elevation + 0.01);
        }

        HashSet<Point2d> currentPoints = vertices.Select(x => x.Point).ToHashSet();
        List<Point2d> outdatedPoints = meshVertexBufferData
            .Where(x => !currentPoints.Contains(x.Key))
            .Select(x => x.Key)
            .ToList();
        hasRemoved = ListExtensions.HasItems(outdatedPoints);
        foreach (Point2d point in outdatedPoints)
        {
            meshVertexBufferData.Remove(point);
            // Both dictionaries lose the same keys, because edge lines reuse pointIndices, which
            // are computed from meshVertexBufferData, to index into edgeBufferData.
            edgeBufferData.Remove(point);
        }

        // Indices are rebuilt from scratch on every update, so removing a vertex renumbers the
        // vertices that follow it; that is why triangles and edges re-check their indices each
        // pass.
        pointIndices = meshVertexBufferData
            .Select(x => x.Key)
            .Select((point, index) => (point, index))
            .ToDictionary(x => x.point, x => x.index);

        if (hasAdded | hasRemoved | hasMoved)
        {
            pointsChanged?.Invoke(meshVertexBufferData.Select(x => x.Value.Position).ToList());
        }
    }

    /// <summary>
    /// Triangle index records are reused per 2D triangle and their three indices are refreshed from
    /// pointIndices; triangles that are no longer present are removed, and the buffer is flagged
    /// for rebuild.
    /// </summary>
    private void UpdateTriangleBufferData(IList<Triangle2d> initialTriangles)
    {
        if (lockedBuffers[BufferType.Triangle])
        {
            return;
        }

        foreach (Triangle2d triangle in initialTriangles)
        {
            bool exists = meshTriangleBufferData.TryGetValue(triangle, out IndexTriangle existing);
            IndexTriangle indexTriangle = exists ? existing : new IndexTriangle(0, 0, 0);
            if (!exists)
            {
                meshTriangleBufferData.Add(triangle, indexTriangle);
            }

            if (indexTriangle.Index0 != pointIndices[triangle.A])
            {
                indexTriangle.Index0 = pointIndices[triangle.A];
            }

            if (indexTriangle.Index1 != pointIndices[triangle.B])
            {
                indexTriangle.Index1 = pointIndices[triangle.B];
            }

            if (indexTriangle.Index2 != pointIndices[triangle.C])
            {
                indexTriangle.Index2 = pointIndices[triangle.C];
            }
        }

        HashSet<Triangle2d> currentTriangles = initialTriangles.ToHashSet();
        foreach (Triangle2d triangle in meshTriangleBufferData.Select(x => x.Key).Where(x => !currentTriangles.Contains(x)).ToList())
        {
            meshTriangleBufferData.Remove(triangle);
        }

        bufferVisibilty[BufferType.Triangle] = true;
    }

    /// <summary>
    /// Only triangles not yet cached get a new IsogypTriangleBuffer, so changing the ranges needs
    /// RecomputeIsoGyps, which clears the cache first.
    /// </summary>
    private void UpdateIsoGypsData(IList<Triangle3d> triangleWithDistanceToTerrain)
    {
        if (isogypRanges == null)
        {
            return;
        }

        if (lockedBuffers[BufferType.Isogyps])
        {
            return;
        }

        bool hasAdded = false;
        foreach (Triangle3d triangle in triangleWithDistanceToTerrain)
        {
            if (!isoGypsBufferData.ContainsKey(triangle))
            {
                hasAdded = true;
                isoGypsBufferData.Add(triangle, new IsogypTriangleBuffer(triangle, isogypRanges));
            }
        }

        HashSet<Triangle3d> currentTriangles = triangleWithDistanceToTerrain.ToHashSet();
        List<Triangle3d> outdatedTriangles = isoGypsBufferData
            .Select(x => x.Key)
            .Where(x => !currentTriangles.Contains(x))
            .ToList();
        bool hasRemoved = ListExtensions.HasItems(outdatedTriangles);
        foreach (Triangle3d triangle in outdatedTriangles)
        {
            isoGypsBufferData.Remove(triangle);
        }

        bool hasChanged = hasAdded | hasRemoved;
        // A flag that is already raised is never lowered here; only an unset flag takes the value
        // of hasChanged.
        if (!bufferVisibilty[BufferType.Isogyps])
        {
            bufferVisibilty[BufferType.Isogyps] = hasChanged;
        }
    }

    /// <summary>
    /// Resets mesh, edge and contour data and every view's render state; the slope and elevation
    /// dictionaries and the boundary cuts are kept.
    /// </summary>
    public void ClearBuffers()
    {
        meshVertexBufferData?.Clear();
        edgeBufferData?.Clear();
        pointIndices?.Clear();
        meshTriangleBufferData?.Clear();
        isoGypsBufferData?.Clear();
        isogypRanges?.Clear();
        edgeLineBufferData?.Clear();

        foreach (KeyValuePair<ElementId, ViewCategoryColors> pair in VisualsContainer)
        {
            pair.Value.Reset();
        }
    }

    /// <summary>
    /// Vertex order here is meshVertexBufferData's enumeration order, the same order pointIndices
    /// numbered, so the triangle indices point at the right vertices.
    /// </summary>
    private VisualisationData GetTriangleViewVisualisationData()
    {
        List<Vertex> verticesInList = meshVertexBufferData.Select(x => x.Value).Cast<Vertex>().ToList();
        List<IndexPrimitive> triangles = meshTriangleBufferData.Select(x => x.Value).Cast<IndexPrimitive>().ToList();

        return new VisualisationData(verticesInList, triangles);
    }

    private VisualisationData GetEdgeViewVisualisationData()
    {
        List<Vertex> verticesInList = edgeBufferData.Select(x => x.Value).Cast<Vertex>().ToList();
        List<IndexPrimitive> triangles = edgeLineBufferData.Select(x => x.Value).Cast<IndexPrimitive>().ToList();

        return new VisualisationData(verticesInList, triangles);
    }

    public IList<(BuiltInCategory category, IList<VisualisationData> data)> BuildCategoryVisualisations()
    {
        int linesInSplittedBuffer = 50000;
        int indexBufferSize = linesInSplittedBuffer;
        int vertexBufferSize = linesInSplittedBuffer / 2;

        List<IGrouping<BuiltInCategory, CategoryGeometry>> categoryRevitLines = isoGypsBufferData
            .Select(x => x.Value)
            .ToList()
            .SelectMany(x => x)
            .ToList()
            .GroupBy(x => x.Category).ToList();

        List<(BuiltInCategory category, IList<VisualisationData> data)> categoryVisualisations = new List<(BuiltInCategory category, IList<VisualisationData> data)>();

        foreach (IGrouping<BuiltInCategory, CategoryGeometry> base3DLines in categoryRevitLines)
        {
            BuiltInCategory category = base3DLines.Key;

            List<VertexPosition> vertices = base3DLines.SelectMany(x => x.Lines).ToList();
            List<IndexLine> lines = base3DLines.Select(x => x.IndexLine).ToList();
            int bufferCount = vertices.Count / indexBufferSize;
            int remainingLinesInBuffer = vertices.Count % indexBufferSize;

            if (remainingLinesInBuffer != 0)
            {
                bufferCount++;
            }

            VisualisationData[] visualisationData = new VisualisationData[bufferCount];

            for (int i = 0; i < bufferCount; i++)
            {
                bool isPartialBuffer = i == bufferCount - 1 && remainingLinesInBuffer != 0;
                int stepSize = isPartialBuffer ? remainingLinesInBuffer : indexBufferSize;
                List<VertexPosition> verticesInList = vertices.GetRange(i * indexBufferSize, stepSize);

                int stepSizeLines = isPartialBuffer ? remainingLinesInBuffer / 2 : vertexBufferSize;
                List<IndexLine> linesToEdit = lines.GetRange(i * vertexBufferSize, stepSizeLines);
                // Within a chunk the vertices start again at 0, so line j is renumbered to
                // vertices 2j and 2j+1; this relies on each segment contributing its two vertices
                // in order.
                for (int j = 0; j < linesToEdit.Count; j++)
                {
                    IndexLine line = linesToEdit[j];
                    if (line.Index0 != j * 2)
                    {
                        line.Index0 = j * 2;
                    }

                    if (line.Index1 != j * 2 + 1)
                    {
                        line.Index1 = j * 2 + 1;
                    }
                }

                visualisationData[i] = new VisualisationData(verticesInList.Cast<Vertex>().ToList(), linesToEdit.Cast<IndexPrimitive>().ToList());
            }

            categoryVisualisations.Add((category, visualisationData));
        }

        return categoryVisualisations;
    }

    private IList<MultiCachedBuffer> GetMeshTriangleViewsVisuals(View view)
    {
        return VisualsContainer[view.Id].GetIsogypBuffers();
    }

    /// <summary>
    /// Returns the single analysis buffer for Slope or Elevation, or the view's own triangle
    /// buffers in Errors mode; any other analysis type throws.
    /// </summary>
    private IList<MultiCachedBuffer> GetGeometries(View view)
    {
        switch (analyseType)
        {
            case AnalysType.Slope:
                return new List<MultiCachedBuffer>() { triangleSlopCachedBuffer };
            case AnalysType.Elevation:
                return new List<MultiCachedBuffer>() { triangleElevationCachedBuffer };
            case AnalysType.Errors:
                return VisualsContainer[view.Id].GetTriangleBuffers();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Consumes the dirty flags: each flagged buffer is rebuilt and the flag is cleared, and slope
    /// and elevation are also rebuilt when only their range schema changed.
    /// </summary>
    private void CheckBufferVisibility()
    {
        if (bufferVisibilty[BufferType.Triangle])
        {
            EditTriangleBuffer();
            bufferVisibilty[BufferType.Triangle] = false;
        }

        if (bufferVisibilty[BufferType.Edge])
        {
            EditEdgeBuffer();
            bufferVisibilty[BufferType.Edge] = false;
        }

        if (bufferVisibilty[BufferType.Isogyps])
        {
            EditIsogyps();
            bufferVisibilty[BufferType.Isogyps] = false;
        }

        if (bufferVisibilty[BufferType.SlopeTriangles] || slopeRangeChanged)
        {
            EditSlopeTriangleBuffer();
            bufferVisibilty[BufferType.SlopeTriangles] = false;
            slopeRangeChanged = false;
        }

        if (bufferVisibilty[BufferType.ElevationTriangles] || elevationRangeChanged)
        {
            EditElevationTriangleBuffer();
            bufferVisibilty[BufferType.ElevationTriangles] = false;
            elevationRangeChanged = false;
        }
    }

    private void EditElevationTriangleBuffer()
    {
        IList<VisualisationData> visualData = CreateElevationTriangleVisuals();

        triangleElevationCachedBuffer = new MultiCachedBuffer(visualData, false, null, null);
    }

    /// <summary>
    /// Chunks the elevation builders by their running index total: each builder joins chunk
    /// (cumulative count / 16667). With index counts of 9000, 9000 and 9000, the totals 9000, 18000
    /// and 27000 give keys 0, 1 and 1, so the second and third builders share a chunk.
    /// </summary>
    private IList<VisualisationData> CreateElevationTriangleVisuals()
    {
        int verticesMax = 16667;
        List<TriangleMeshBuilder> revitLines3Ds = triangleElevationBufferData.Select(x => x.Value).ToList();

        // generates interval per builder for total indices
        List<(TriangleMeshBuilder, int)> revitLines3DBounds = new List<(TriangleMeshBuilder, int)>();
        int totalIndexCount = 0;
        foreach (TriangleMeshBuilder revitLines3D in revitLines3Ds)
        {
            totalIndexCount += revitLines3D.GetIndices().Count;
            revitLines3DBounds.Add((revitLines3D, totalIndexCount));
        }

        IList<VisualisationData> visuals = new List<VisualisationData>();

        // adapts indices to be correct in every chunk
        foreach (IGrouping<int, (TriangleMeshBuilder, int)> grouping in revitLines3DBounds.GroupBy(x => x.Item2 / verticesMax).ToList())
        {
            List<TriangleMeshBuilder> revitLines = grouping.Select(x => x.Item1).ToList();

            int previousCount = 0;
            // Each builder's base index is the number of vertices of the builders before it in the
            // same chunk, so its indices address its own vertices in the combined list.
            foreach (TriangleMeshBuilder triangle in revitLines)
            {
                triangle.SetBaseIndex(previousCount);
                previousCount += triangle.GetVertices().Count;
            }

            List<IndexPrimitive> triangles = revitLines.SelectMany(x => x.GetIndices()).Cast<IndexPrimitive>().ToList();
            VisualisationData visualData = new VisualisationData(revitLines.SelectMany(x => x.GetVertices()).Cast<Vertex>().ToList(), triangles);
            visuals.Add(visualData);
        }

        return visuals;
    }

    private void EditSlopeTriangleBuffer()
    {
        IList<VisualisationData> visualData = CreateSlopeTriangleVisuals();

        triangleSlopCachedBuffer = new MultiCachedBuffer(visualData, false, null, null);
    }

    /// <summary>
    /// Chunks slope states by position into groups of at most 16667; for example 40000 states give
    /// chunks of 16667, 16667 and 6666.
    /// </summary>
    private IList<VisualisationData> CreateSlopeTriangleVisuals()
    {
        int verticesMax = 16667;
        List<IGrouping<int, (SlopeTriangleState state, int index)>> revitLinesGroupings = triangleWithDistanceToTopographyBufferData
            .Select(x => x.Value)
            .ToList()
            .Select((state, index) => (state, index))
            .GroupBy(x => x.index / verticesMax)
            .ToList();
        IList<VisualisationData> visualisationData = new VisualisationData[revitLinesGroupings.Count];

        // adapts indices to be correct in every chunk
        for (int i = 0; i < revitLinesGroupings.Count; i++)
        {
            List<SlopeTriangleState> revitLines = revitLinesGroupings[i].Select(x => x.state).ToList();
            for (int triangleIndex = 0; triangleIndex < revitLines.Count; triangleIndex++)
            {
                // Each state is told its position within its chunk, because chunk-local numbering
                // is what the combined vertex list of that chunk expects.
                revitLines[triangleIndex].IndexTriangleOffset(triangleIndex);
            }

            List<Vertex> verticesInList = revitLines.SelectMany(x => x.Vertices).Cast<Vertex>().ToList();
            List<IndexPrimitive> trianglesInList = revitLines.Select(x => x.Triangle).Cast<IndexPrimitive>().ToList();
            VisualisationData data = new VisualisationData(verticesInList, trianglesInList);

            visualisationData[i] = data;
        }

        return visualisationData;
    }

    /// <summary>
    /// The built contour buffers are stored so that views added later by AddVisuals receive them
    /// too.
    /// </summary>
    private void EditIsogyps()
    {
        isogypsData = BuildCategoryVisualisations();
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.SetIsogypBuffers(isogypsData);
        }
    }

    private void EditEdgeBuffer()
    {
        // Large edge data is split into 50000-sized parts before it is handed to every view.
        edgeVisualData = GetEdgeViewVisualisationData().SplitData(50000);
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.SetEdgeBuffer(edgeVisualData);
        }
    }

    private void EditTriangleBuffer()
    {
        visualData = GetTriangleViewVisualisationData().SplitData(50000);
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.SetTriangleBuffer(visualData);
        }
    }

    /// <summary>
    /// Stores the new ranges, drops every cached contour triangle so that all are rebuilt with
    /// them, and forces a contour rebuild even if the triangle set is unchanged.
    /// </summary>
    public void RecomputeIsoGyps(ConstrainedDelaunayTriangulation delaunayTin, IList<ValueRange> ranges)
    {
        isogypRanges = ranges;

        isoGypsBufferData.Clear();
        IList<Triangle2d> initialTriangles = CalcTrianglesInVisualization(delaunayTin);
        IList<Triangle3d> triangleWithDistanceToTerrain = Get3DTrianglesForVisualisation(delaunayTin, initialTriangles);

        UpdateIsoGypsData(triangleWithDistanceToTerrain);

        bufferVisibilty[BufferType.Isogyps] = true;
    }

    /// <summary>
    /// The flag is also kept for views created later, which receive it in AddVisuals.
    /// </summary>
    public void SetShowOverlay(bool newFlag)
    {
        analysesFlag = newFlag;
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.SetForceEdgeBuffer(newFlag);
        }
    }

    /// <summary>
    /// Forces the given buffer to be rebuilt on the next GetBuffersForView and has every view clear
    /// its copy of it straight away.
    /// </summary>
    public void MarkBufferDirty(BufferType bufferType)
    {
        bufferVisibilty[bufferType] = true;
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.ClearBuffer(bufferType);
        }
    }

    public void SetBufferEnabled(BufferType bufferType, bool isLocked)
    {
        lockedBuffers[bufferType] = isLocked;
    }

    /// <summary>
    /// The schema replaces the stored one for its analysis type, and existing entries are
    /// recoloured at once; the buffers themselves are rebuilt later through the range-changed
    /// flags.
    /// </summary>
    public void ApplyRangeSchema(EnvRangeSchema range)
    {
        analysisRangeSchema[range.AnalysType] = range;
        UpdateColors(range.AnalysType);
    }

    /// <summary>
    /// Only Slope and Elevation have colourable data; other analysis types are stored without
    /// further effect.
    /// </summary>
    private void UpdateColors(AnalysType analysType)
    {
        switch (analysType)
        {
            case AnalysType.Slope:
                UpdateSlopeTriangles();
                return;

            case AnalysType.Elevation:
                UpdateElevationTriangles();
                return;
        }
    }

    private void UpdateElevationTriangles()
    {
        EnvRangeSchema range = analysisRangeSchema[AnalysType.Elevation];

        foreach (KeyValuePair<Triangle3d, TriangleMeshBuilder> pair in triangleElevationBufferData)
        {
            pair.Value.BuildFromSchema(range);
        }

        elevationRangeChanged = true;
    }

    private void UpdateSlopeTriangles()
    {
        EnvRangeSchema range = analysisRangeSchema[AnalysType.Slope];

        foreach (KeyValuePair<Triangle3d, SlopeTriangleState> pair in triangleWithDistanceToTopographyBufferData)
        {
            pair.Value.UpdateLineColor(range);
        }

        slopeRangeChanged = true;
    }

    public void SetAnalysisType(AnalysType type)
    {
        analyseType = type;
    }

    /// <summary>
    /// Drops views whose state is null and replaces the container with a fresh dictionary.
    /// </summary>
    public void RebuildViewCaches()
    {
        VisualsContainer = VisualsContainer
            .Where(x => x.Value != null)
            .ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// Creates the view's state on first use, flushes all pending rebuilds, and returns analysis or
    /// triangle buffers, then edge buffers, then contour buffers.
    /// </summary>
    public IList<MultiCachedBuffer> GetBuffersForView(View view)
    {
        if (!VisualsContainer.ContainsKey(view.Id))
        {
            AddVisuals(view);
        }

        CheckBufferVisibility();
        IList<MultiCachedBuffer> multiCachedBuffers1 = GetGeometries(view);
        IList<MultiCachedBuffer> multiCachedBuffers2 = GetEdgeViews(view);
        IList<MultiCachedBuffer> multiCachedBuffers3 = GetMeshTriangleViewsVisuals(view);
        return multiCachedBuffers1.Concat(multiCachedBuffers2).Concat(multiCachedBuffers3).ToList();
    }

    /// <summary>
    /// Seeds a new view with the most recently built buffers, which may still be null if nothing
    /// has been built yet.
    /// </summary>
    private void AddVisuals(View view)
    {
        ViewCategoryColors perViewData = new ViewCategoryColors(view);
        perViewData.UpdateProjectionColor(document, ifcView, walkView);
        perViewData.SetForceEdgeBuffer(analysesFlag);
        perViewData.SetTriangleBuffer(visualData);
        perViewData.SetEdgeBuffer(edgeVisualData);
        perViewData.SetIsogypBuffers(isogypsData);
        VisualsContainer.Add(view.Id, perViewData);
    }

    private IList<MultiCachedBuffer> GetEdgeViews(View view)
    {
        return VisualsContainer[view.Id].GetEdgeBuffers();
    }

    /// <summary>
    /// The ids are kept for views created later, and every existing view's projection colour is
    /// updated with them now.
    /// </summary>
    public void SetOwnerElementIds(ElementId platformId, ElementId defaultFallback)
    {
        ifcView = platformId;
        walkView = defaultFallback;
        foreach (ViewCategoryColors perViewData in VisualsContainer.Select(x => x.Value))
        {
            perViewData.UpdateProjectionColor(document, platformId, defaultFallback);
        }
    }

    /// <summary>
    /// A triangle still needs splitting only if it has no cached boundary cut.
    /// </summary>
    private bool IsOfInterest(Triangle3d triangle)
    {
        return !boundarySplitTriangles.ContainsKey(triangle);
    }

    private List<Point3d> Get3Dpoints(IList<XYZ> trianglePoints)
    {
        return trianglePoints.Select(Get3dPoint).ToList();
    }
}

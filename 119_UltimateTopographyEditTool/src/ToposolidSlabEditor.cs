/*
 * Wraps one Revit Toposolid and changes its shape through SlabShapeEditor: it reads vertices and
 * creases, sets elevations, adds, deletes and splits points, and rebuilds the element from a
 * footprint when an edit cannot be made in place. Several entry points call through delegate
 * fields rather than fixed methods, and each Create* method returns one of two candidate targets
 * depending on its alternate flag. Point-to-vertex matching goes through the vertDic R-tree.
 * GetPreparedEditor or GetVertDic must refresh that tree before GetVertex is called, because
 * GetVertex reads whatever tree was last stored. Most writes open their own Transaction only when
 * the document is not already modifiable, and they bind it to topoFailures so its failure flags
 * can be read after Commit. The batch operations Modify, ApplyLinesWithCut and DeletePoints bisect
 * their input with TransactionGroups that are kept or rolled back, to find the longest leading run
 * that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using EnvTopo.GeometryEntities;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ToposolidSlabEditor : ITopographyElement
{
    /// <summary>
    /// The element being edited. CreateToposolid and Contour replace it, so other references to the
    /// old element become stale after a rebuild.
    /// </summary>
    private Toposolid toposolid;
    /// <summary>
    /// Set only in Initiate. RebuildWithPoints and RebuildFromPoints compare it before and after
    /// CreateToposolid to tell whether a new element was actually created.
    /// </summary>
    private ElementId _elementId;
    protected readonly ITopoSurfaceEditor sketchCurves;
    private readonly IPointPathBuilder pathBuilder;
    /// <summary>
    /// Merge distance passed to CreateClosedLoop's de-duplication, to MatchPtWithCurves and to
    /// EnvMesh.
    /// </summary>
    private readonly double tolerance;
    private readonly IToposolidEditor toposolidEditor;
    private IElementLinker elementLinker;
    /// <summary>
    /// Receives each transaction through Set. Its IsSlabShapeEditorFailed and IsCuttingFailed flags
    /// are read after Commit to decide whether a trial is kept.
    /// </summary>
    private readonly FailureContext topoFailures;
    private readonly ISegmentManager segmentManager;
    private readonly IPointTransformer pointTransformer;
    private readonly IRTreeXYZComparer xyzComparer;
    private readonly IPointListTrimmer pointTrimmer;
    private readonly ISpatialIndexer spatialIndexer;
    /// <summary>
    /// Vertices of the current shape, each stored under a 0.001 box around its position. It is not
    /// updated when the shape changes, so it must be rebuilt before GetVertex is used again.
    /// </summary>
    private RTree.RTree<SlabShapeVertex> vertDic;
    protected readonly IFaceCalculator angleCalculator;
    /// <summary>
    /// Called by TransformPoints. CreatePointsTransform yields FilterUndrawnPoints or
    /// ApplyPointRemoval.
    /// </summary>
    protected PointsTransform pointsTransform;
    /// <summary>
    /// Invoked by AddPoints. CreatePointsAction yields ApplyPoints or RoutePoints.
    /// </summary>
    protected PointsAction pointsChanged;
    /// <summary>
    /// Invoked by ProcessNodes. CreateNodeValidator yields EditNodes or EditOrRebuildNodes.
    /// </summary>
    protected NodeValidator nodeValidator;
    /// <summary>
    /// Invoked by ClassifyPoints. CreatePointsClassifier yields ClassifyForEdit or
    /// ClassifyByVertexType.
    /// </summary>
    protected PointsClassifier pointsClassifier;
    /// <summary>
    /// Invoked by RoutePoints. CreatePointsRouter yields ClassifyForRoute or ClassifyByElevation.
    /// </summary>
    protected PointsClassifier pointsRouter;
    /// <summary>
    /// Invoked by FilterPoints. CreatePointsFilter yields ExtendSketch or TryDeletePoints; either
    /// returns the points it could not place.
    /// </summary>
    protected PointsTransform pointsFilter;
    /// <summary>
    /// Invoked by AreValid. CreatePointsPredicate yields AppendToOutline or CanDeleteAll.
    /// </summary>
    private PointsPredicate pointsPredicate;
    private readonly IPointFactory pointFactory;
    private readonly ICurveWriter curveWriter;
    /// <summary>
    /// The trial methods TrimAndElevate, Split and TryDeletePts call OnStop and then OnIdle on it
    /// before each trial transaction starts.
    /// </summary>
    private readonly IAppLifecycle tryCountProvider;

    /// <summary>
    /// Handlers are attached and detached through AddVisualisationListener and
    /// RemoveVisualisationListener.
    /// </summary>
    private event Action<BufferType, IList<VisualisationData>> visualisationRequested;

    /// <summary>
    /// Always reports Toposolid; the setter discards any assigned value.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.TopoElemType Type
    {
        get => UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid;

        set { }
    }

    public ElementId Id
    {
        get => _elementId;
    }

    public Document Document { get; private set; }

    public bool HasSlabShape => true;

    /// <summary>
    /// Without alternate, validation appends the points to the outline and succeeds. With
    /// alternate, it succeeds only when every point can be deleted.
    /// </summary>
    private PointsPredicate CreatePointsPredicate(bool alternate)
    {
        if (!alternate)
            return AppendToOutline;

        return CanDeleteAll;
    }

    /// <summary>
    /// Without alternate, routing weighs vertex count, batch size and face coverage. With
    /// alternate, only face coverage decides.
    /// </summary>
    private PointsClassifier CreatePointsRouter(bool alternate)
    {
        if (!alternate)
            return ClassifyForRoute;

        return ClassifyByElevation;
    }

    /// <summary>
    /// Returns Rebuild as soon as any point is not found on a top face; otherwise the points can be
    /// edited in place.
    /// </summary>
    private PointClassification ClassifyByElevation(IList<XYZ> pts)
    {
        if (!AreOnFaces(pts))
            return PointClassification.Rebuild;

        return PointClassification.Edit;
    }

    /// <summary>
    /// Without alternate, points are drawn onto the existing shape. With alternate, points are
    /// first trimmed to the footprint and then added in bulk.
    /// </summary>
    private PointsTransform CreatePointsTransform(bool alternate)
    {
        if (!alternate)
            return FilterUndrawnPoints;

        return ApplyPointRemoval;
    }

    /// <summary>
    /// Without alternate, the node classifier weighs sketch membership and sizes. With alternate,
    /// any corner vertex forces a rebuild.
    /// </summary>
    private PointsClassifier CreatePointsClassifier(bool alternate)
    {
        if (!alternate)
            return ClassifyForEdit;

        return ClassifyByVertexType;
    }

    /// <summary>
    /// Without alternate, points off the sketch extend it. With alternate, the points are deleted
    /// from the shape.
    /// </summary>
    private PointsTransform CreatePointsFilter(bool alternate)
    {
        if (!alternate)
            return ExtendSketch;

        return TryDeletePoints;
    }

    /// <summary>
    /// Without alternate, nodes always edit the outline. With alternate, nodes are classified first
    /// and may trigger a full rebuild.
    /// </summary>
    private NodeValidator CreateNodeValidator(bool alternate)
    {
        if (!alternate)
            return EditNodes;

        return EditOrRebuildNodes;
    }

    /// <summary>
    /// Without alternate, points are added only when the element is valid. With alternate, they are
    /// routed between an in-place edit and a rebuild.
    /// </summary>
    private PointsAction CreatePointsAction(bool alternate)
    {
        if (!alternate)
            return ApplyPoints;

        return RoutePoints;
    }

    /// <summary>
    /// Returns an empty list for an invalid element. Otherwise the editor is enabled first so that
    /// SlabShapeVertices is populated, and every vertex position is returned, including corners and
    /// edge vertices.
    /// </summary>
    public IList<XYZ> GetPts()
    {
        if (!IsElementValid())
            return new List<XYZ>();

        using var editor = toposolid.GetSlabShapeEditor();
        InitEditor(editor);
        return editor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position).ToList();
    }

    public IList<ElementId> GetSubDivisionIds()
    {
        return toposolid?.GetSubDivisionIds() ?? new List<ElementId>();
    }

    /// <summary>
    /// Takes absolute elevations paired by index with pts. A point whose current Z already lies
    /// within about 0.00328 of its target is skipped, and nothing happens at all when no point
    /// needs to move.
    /// </summary>
    public void SetPointElevations(IList<nb> pts, IList<double> elevations)
    {
        if (!IsElementValid())
            return;

        // Each point keeps its original index so that its elevation stays aligned after the filter
        // removes entries.
        var data = pts.Select((p, i) => (p, i))
            .Where(t => Math.Abs(t.p.__ncdef21ae084d37dc8e89f513().Z - elevations[t.i]) > 0.0032808398950131233)
            .ToList();
        if (CollectionHelper.IsNullOrEmpty(data))
            return;

        var points = data.Select(t => t.p.__ncdef21ae084d37dc8e89f513()).ToList();
        var newElevations = data.Select(t => elevations[t.i]).ToList();
        // ModifySubElement takes heights relative to the element, so each target is reduced by the
        // level elevation plus the height offset. For example, a level at 10 with offset 2 and a
        // target of 15 gives 3.
        var toposolidElevation = GetElevation();

        var hasStarted = false;
        using (var transaction = new Transaction(Document))
        {
            // Binding happens before Start so that failures raised by this transaction reach
            // topoFailures.
            BindTransaction(transaction);
            if (!Document.IsModifiable)
            {
                transaction.Start(StringResolver.Lookup2(-1193620592));
                hasStarted = true;
            }

            using (var editor = toposolid.GetSlabShapeEditor())
            {
                InitEditor(editor);
                // Called only for its side effect of rebuilding vertDic, so that GetVertex below
                // matches against the current vertices.
                GetPreparedEditor();

                for (var i = 0; i < points.Count; i++)
                {
                    var point = points[i];
                    var vertex = GetVertex(point);

                    // Points that no longer coincide with a vertex within 1e-05 are skipped
                    // silently.
                    if (vertex == null)
                        continue;

                    editor.ModifySubElement(vertex, newElevations[i] - toposolidElevation);
                }
            }

            if (hasStarted)
                transaction.Commit();
        }
    }

    /// <summary>
    /// Enables shape editing if needed, since a disabled editor exposes no vertices. The same 0.001
    /// box size is used for the queries in GetVertex.
    /// </summary>
    private RTree.RTree<SlabShapeVertex> GetVertDic(SlabShapeEditor editor)
    {
        if (!editor.IsEnabled)
            editor.Enable();

        var tree = new RTree.RTree<SlabShapeVertex>();
        foreach (var vertex in editor.SlabShapeVertices.Cast<SlabShapeVertex>())
        {
            var rec = spatialIndexer.CreateBounds(vertex.Position, 0.001);

            tree.Add(rec, vertex);
        }

        return tree;
    }

    /// <summary>
    /// The result is the level's ProjectElevation plus the height-above-level parameter. The
    /// element's LevelId must resolve to a Level.
    /// </summary>
    private double GetElevation()
    {
        var toposolidLevel = Document.GetElement(toposolid.LevelId) as Level;
        var toposolidOffset = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM).AsDouble();
        var toposolidElevation = toposolidLevel.ProjectElevation + toposolidOffset;
        return toposolidElevation;
    }

    protected void BindTransaction(Transaction transaction)
    {
        topoFailures.Set(transaction);
    }

    /// <summary>
    /// The query returns candidates from the 0.001 box, keeps those within 1e-05 in 3D, and returns
    /// the closest. It returns null when none match, and it depends on vertDic having been rebuilt
    /// for the current shape.
    /// </summary>
    private SlabShapeVertex GetVertex(XYZ editingPt)
    {
        var point = editingPt;
        var area = spatialIndexer.CreateBounds(point, 0.001);

        var intersectedPts = vertDic.Intersects(area);

        var finalPoint = intersectedPts
            .Where(v => v.Position.DistanceTo(point) < 1e-05)
            .OrderBy(v => v.Position.DistanceTo(point))
            .FirstOrDefault();

        return finalPoint;
    }

    /// <summary>
    /// Runs the node validator on the original nodes before their positions are offset. A
    /// still-valid element receives the moved points through AddPoints. Otherwise a new toposolid
    /// is built from the moved points plus every other point segmentManager holds.
    /// </summary>
    public void MovePoints2(IList<nb> pts, XYZ offset)
    {
        ProcessNodes(pts);
        var moved = pts.Select(p => p.__ncdef21ae084d37dc8e89f513()).Select(p => p + offset).ToList();
        if (IsElementValid())
        {
            AddPoints(moved);
            return;
        }

        var remaining = segmentManager.__n72491f9d5d916b33586da6d4().Except(pts)
            .Select(p => p.__ncdef21ae084d37dc8e89f513()).ToList();
        var allPoints = moved.Concat(remaining).ToList();
        CreateToposolid(allPoints);
    }

    /// <summary>
    /// Builds a new element from the positions of the given nodes.
    /// </summary>
    public void CreateFromPoints(IList<nb> pts)
    {
        var points = pts.Select(p => p.__ncdef21ae084d37dc8e89f513()).ToList();
        CreateToposolid(points);
    }

    /// <summary>
    /// Creates the element from the footprint points and records it through Initiate. If
    /// topoFailures reports a shape-editor failure after Commit, the element is rebuilt through
    /// Contour. Exceptions are caught and not rethrown, so callers detect a failed creation by
    /// checking whether _elementId changed.
    /// </summary>
    private void CreateToposolid(IList<XYZ> footprint)
    {
        try
        {
            using (var transaction = new Transaction(Document))
            {
                BindTransaction(transaction);
                var hasStarted = !Document.IsModifiable;
                if (hasStarted)
                    transaction.Start(StringResolver.Lookup2(-1193620866));

                toposolid = toposolidEditor.CreateToposolidFromPoints(Document, footprint, new List<CurveLoop>());
                Initiate();

                if (hasStarted)
                    transaction.Commit();

                // Only the failure path leaves the using block and falls through to Contour.
                if (!topoFailures.IsSlabShapeEditorFailed)
                    return;
            }

            Contour(footprint);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Records the new id before linking, so that linkers and settings see the current element.
    /// </summary>
    private void Initiate()
    {
        _elementId = toposolid.Id;
        sketchCurves.LoadToposolid(toposolid);
        elementLinker.Link(this);
        ServiceContainer.mkm().SetIniTopoSettings(toposolid.Id);
    }

    /// <summary>
    /// Deletes the current element if it is still valid, then builds a replacement with
    /// BuildToposolid and reconciles the point segments in the same transaction.
    /// </summary>
    private void Contour(IList<XYZ> footprint)
    {
        if (IsElementValid())
            DeleteToposolid();

        using (var transaction = new Transaction(Document))
        {
            BindTransaction(transaction);
            transaction.Start(StringResolver.Lookup2(-1193620620));
            toposolid = toposolidEditor.BuildToposolid(footprint);
            Initiate();
            SyncSegments();
            transaction.Commit();
        }
    }

    /// <summary>
    /// Every current vertex receives a segment, and one is created through pointFactory when none
    /// exists at that position. Segments that existed before but match no vertex are then passed to
    /// AddSegments and WriteProfilePoints.
    /// </summary>
    private void SyncSegments()
    {
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            InitEditor(editor);
            var existing = segmentManager.__n72491f9d5d916b33586da6d4();
            var vertices = editor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
            var current = new List<nb>();
            foreach (var vertex in vertices)
            {
                var segment = segmentManager.__n72491f9d5d916b33586da6d4(vertex.Position);
                if (segment == null)
                {
                    segment = pointFactory.__n32ea88cbd6c4ceeaccfa5890(Document, vertex.Position, true);
                    segmentManager.ConvertLines(new List<nb> { segment });
                }

                current.Add(segment);
            }

            var removed = existing.Except(current).ToList();
            segmentManager.AddSegments(removed);
            curveWriter.WriteProfilePoints(Document, removed);
        }
    }

    public bool IsElementValid()
    {
        // The element is valid when it exists, is still a valid object, and does not carry the
        // invalid id.
        return toposolid != null && toposolid.IsValidObject && !toposolid.Id.Equals(ElementId.InvalidElementId);
    }

    /// <summary>
    /// Does nothing when no action delegate is set.
    /// </summary>
    public void AddPoints(IList<XYZ> pts)
    {
        pointsChanged?.Invoke(pts);
    }

    protected void ApplyPoints(IList<XYZ> pts)
    {
        if (!IsElementValid())
            return;

        AddPointsInside(pts);
    }

    /// <summary>
    /// Rebuilds from all current vertices plus the new points. Crease lines are captured first so
    /// they can be redrawn on the new element, and the old element is deleted only when a new id
    /// was actually produced.
    /// </summary>
    private void RebuildWithPoints(IList<XYZ> pts)
    {
        var allPoints = GetPts().Concat(pts).ToList();
        var oldId = _elementId;
        var lines = GetCreases().Select(c => c.Line).ToList();
        CreateToposolid(allPoints);
        if (_elementId.Equals(oldId))
            return;

        DeleteElement(oldId);
        DrawSplitLines(lines);
    }

    /// <summary>
    /// Ignores the invalid id and ids that no longer resolve to a valid element. It opens its own
    /// transaction only outside an existing one.
    /// </summary>
    private void DeleteElement(ElementId id)
    {
        if (id.Equals(ElementId.InvalidElementId))
            return;

        if (!(Document.GetElement(id)?.IsValidObject ?? false))
            return;

        using (var transaction = new Transaction(Document))
        {
            var hasStarted = !Document.IsModifiable;
            if (hasStarted)
                transaction.Start(StringResolver.Lookup2(-1193620923));

            Document.Delete(id);

            if (hasStarted)
                transaction.Commit();
        }
    }

    /// <summary>
    /// Points the filter handles itself are dropped here, and only the remainder extends the
    /// outline.
    /// </summary>
    private void AddPointsInside(IList<XYZ> pts)
    {
        var filtered = FilterPoints(pts);
        if (!filtered.Any())
            return;

        ExtendOutline(filtered);
    }

    /// <summary>
    /// Merges the new points with the current vertices, maps and flattens them to the sketch plane,
    /// and replaces the sketch with a closed loop through them. The new vertices are then matched
    /// back to the 3D points by BuildPath and re-submitted through AddPoints, which re-enters the
    /// pointsChanged strategy. Creases read before the sketch change are redrawn afterwards.
    /// </summary>
    private void ExtendOutline(IList<XYZ> pts)
    {
        var existing = GetPts();
        var allPoints = pts.Concat(existing).ToList();
        var flattened = pointTransformer.TransformPoints(Document, allPoints)
            .Select(sketchCurves.FlattenToPlane).ToList();
        var loop = CreateClosedLoop(flattened);
        var creases = GetCreases();
        sketchCurves.ApplyCurves(loop.ToList<Curve>());
        var newPoints = GetPts();
        var pathPoints = pathBuilder.BuildPath(newPoints, allPoints, false, 1e-05);
        AddPoints(pathPoints);
        RestoreCreases(pathPoints, creases);
    }

    /// <summary>
    /// Redraws only those old creases that touch one of the given points.
    /// </summary>
    private void RestoreCreases(IList<XYZ> pts, IList<CreaseLine> creases)
    {
        var lines = BuildEdgeLines(pts, creases);
        if (!lines.Any())
            return;

        DrawSplitLines(lines);
    }

    /// <summary>
    /// Looks up the creases touching each point through an R-tree of creases, and removes
    /// duplicates before taking their lines.
    /// </summary>
    public IList<Line> BuildEdgeLines(IList<XYZ> pts, IList<CreaseLine> creases)
    {
        var tree = spatialIndexer.CreateBounds(creases);
        return pts.SelectMany(p => FindCreasesAt(p, tree)).Distinct().Select(c => c.Line).ToList();
    }

    /// <summary>
    /// The 0.001 box is only a coarse filter; CreaseLine.TouchesPoint makes the final decision.
    /// </summary>
    private IList<CreaseLine> FindCreasesAt(XYZ point, RTree.RTree<CreaseLine> tree)
    {
        var area = spatialIndexer.CreateBounds(point, 0.001);
        return tree.Intersects(area).Where(c => c.TouchesPoint(point)).ToList();
    }

    /// <summary>
    /// Near-duplicates within tolerance are merged first, then consecutive points are joined and
    /// the last is joined back to the first. For example, points A, B and C give AB, BC and CA.
    /// </summary>
    private CurveLoop CreateClosedLoop(IList<XYZ> pts)
    {
        var distinct = xyzComparer.InitialiseAndDistinct(pts, tolerance, true);
        var curves = new List<Curve>();
        for (var i = 0; i < distinct.Count; i++)
        {
            var next = i == distinct.Count - 1 ? 0 : i + 1;
            var line = Line.CreateBound(distinct[i], distinct[next]);
            curves.Add(line);
        }

        return CurveLoop.Create(curves);
    }

    /// <summary>
    /// Returns the input unchanged when no filter delegate is set.
    /// </summary>
    public IList<XYZ> FilterPoints(IList<XYZ> pts)
    {
        return pointsFilter?.Invoke(pts) ?? pts;
    }

    /// <summary>
    /// Draws each point onto the shape and returns the points for which DrawPoint returned null,
    /// meaning they were not added. An empty input gives an empty result without opening a
    /// transaction.
    /// </summary>
    protected IList<XYZ> FilterUndrawnPoints(IList<XYZ> pts)
    {
        if (!pts.Any())
            return new List<XYZ>();

        var undrawn = new List<XYZ>();
        using (var transaction = new Transaction(Document))
        {
            var hasStarted = false;
            BindTransaction(transaction);
            if (!Document.IsModifiable)
            {
                transaction.Start(StringResolver.Lookup2(-1193620904));
                hasStarted = true;
            }

            using (var editor = toposolid.GetSlabShapeEditor())
            {
                InitEditor(editor);
                foreach (var point in pts)
                {
                    if (editor.DrawPoint(point) == null)
                        undrawn.Add(point);
                }
            }

            if (hasStarted)
                transaction.Commit();

            return undrawn;
        }
    }

    /// <summary>
    /// Returns one mesh per top face, or an empty list for an invalid element.
    /// </summary>
    public IList<Mesh> GetFaceMeshes()
    {
        if (!IsElementValid())
            return new List<Mesh>();

        return HostObjectUtils.GetTopFaces(toposolid)
            .Select(r => toposolid.GetGeometryObjectFromReference(r))
            .Where(o => o is Face)
            .Cast<Face>()
            .Select(TriangulateFace)
            .ToList();
    }

    /// <summary>
    /// Only planar faces whose normal matches +Z go through the custom Triangulate. Every other
    /// face uses Revit's own triangulation.
    /// </summary>
    private Mesh TriangulateFace(Face f)
    {
        if (!(f is PlanarFace face))
            return f.Triangulate();

        if (!face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) && !face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Normalize()))
            return f.Triangulate();

        return Triangulate(face);
    }

    /// <summary>
    /// Converts the face's outer edges to point segments and separates those lying on the edges
    /// from the rest. EnvMesh rebuilds the mesh with extra points, and the face's own triangulation
    /// is used whenever CreateMesh returns null.
    /// </summary>
    private Mesh Triangulate(PlanarFace face)
    {
        var curves = GetOuterCurves(new List<Face> { face });
        var ptsCurvesLoops = segmentManager.ConvertLines(curves);
        var matchedPts = FilterPtsFromCurveLoops(ptsCurvesLoops, curves);
        var invalidPts = ptsCurvesLoops.Except(matchedPts).ToList();

        var mesh = face.Triangulate();

        if (!CollectionHelper.IsNullOrEmpty(invalidPts))
            return mesh;

        var ptXYZs = new EnvMesh(mesh, tolerance);
        var addablePts = invalidPts.Select(p => p.__ncdef21ae084d37dc8e89f513()).ToList();
        ptXYZs.AddPoints(addablePts);
        return ptXYZs.CreateMesh() ?? mesh;
    }

    private IList<nb> FilterPtsFromCurveLoops(IList<nb> ptsCurvesLoops, IList<Curve> curves)
    {
        return ptsCurvesLoops.Where(p => MatchPtWithCurves(p, curves)).ToList();
    }

    /// <summary>
    /// A point matches when its projection onto some curve lies within tolerance of it.
    /// </summary>
    private bool MatchPtWithCurves(nb ptws, IList<Curve> curves)
    {
        return curves.Any(c =>
            c.Project(ptws.__ncdef21ae084d37dc8e89f513()).XYZPoint.DistanceTo(ptws.__ncdef21ae084d37dc8e89f513()) <
            tolerance);
    }

    /// <summary>
    /// Returns the boundary edges of all top faces, grouped and ordered into loops by
    /// GeomUtils.OrderCurves2, or an empty list for an invalid element.
    /// </summary>
    public IList<IList<Curve>> GetFootprints()
    {
        if (!IsElementValid())
            return new List<IList<Curve>>();

        var faces = GetTopFaces();
        return GeomUtils.OrderCurves2(GetOuterCurves(faces));
    }

    public ElementId GetCategoryId()
    {
        return new ElementId(BuiltInCategory.OST_Toposolid);
    }

    /// <summary>
    /// Keeps only the points that coincide with a Corner vertex. The using block refreshes vertDic
    /// and disposes the editor.
    /// </summary>
    public IList<XYZ> Evaluate(IList<XYZ> pts)
    {
        using (GetPreparedEditor())
        {
            return pts.Where(IsCorner).ToList();
        }
    }

    /// <summary>
    /// Replaces the sketch with the given curves. It then matches the new vertices back to the old
    /// points, extends the matched points against the curves, pushes them through AddPoints, and
    /// redraws the earlier creases.
    /// </summary>
    public void ReplaceSketch(IList<Curve> curves)
    {
        var oldPoints = GetPts();
        var creases = GetCreases();
        sketchCurves.ApplyCurves(curves);
        var newPoints = GetPts();
        var pathPoints = pathBuilder.BuildPath(newPoints, oldPoints, false, 1e-05);
        var extended = pointTrimmer.ExtendPoints(pathPoints, curves);
        AddPoints(extended);
        RestoreCreases(pathPoints, creases);
    }

    /// <summary>
    /// Opens no transaction, so ChangeTypeId needs one already open by the caller.
    /// </summary>
    public void OnSurfaceChanged(ElementId typeId)
    {
        if (!IsElementValid())
            return;

        toposolid.ChangeTypeId(typeId);
    }

    public IList<Face> GetFaces()
    {
        return GetSolidFaces();
    }

    /// <summary>
    /// Returns the edges of every solid face, each flattened and listed once.
    /// </summary>
    public IList<Curve> GetFaceCurves()
    {
        var faces = GetFaces();
        return GetEdgeCurves(faces);
    }

    /// <summary>
    /// Returns null for an invalid element. Otherwise it enables the editor and rebuilds vertDic.
    /// The caller owns the returned editor and disposes it where a using block wraps the call.
    /// </summary>
    public SlabShapeEditor GetPreparedEditor()
    {
        if (!IsElementValid())
            return null;

        var editor = toposolid.GetSlabShapeEditor();
        InitEditor(editor);
        vertDic = GetVertDic(editor);
        return editor;
    }

    /// <summary>
    /// Subdivision boxes come first and the element's own box is appended last. Returns null, not
    /// an empty list, for an invalid element.
    /// </summary>
    public IList<BoundingBoxXYZ> GetViewBoundingBoxes(View view)
    {
        if (!IsElementValid())
            return null;

        var boundingBox = toposolid.get_BoundingBox(view);
        return GetSubdivisionBoxes(view).Append(boundingBox).ToList();
    }

    /// <summary>
    /// A line produces a split only when both of its ends snap to two different existing vertices.
    /// Each split's creases have their endpoints registered as segments when at least two creases
    /// are returned.
    /// </summary>
    public void DrawSplitLines(IList<Line> lines)
    {
        if (!IsElementValid())
            return;

        if (!lines.Any())
            return;

        var hasStarted = !Document.IsModifiable;
        using (var transaction = new Transaction(Document))
        {
            if (hasStarted)
                transaction.Start(StringResolver.Lookup2(-1193620952));

            using (var editor = GetPreparedEditor())
            {
                foreach (var line in lines)
                {
                    // Distinct removes the case where both ends snap to the same vertex, which the
                    // count check then rejects.
                    var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(GetVertex)
                        .Where(v => v != null).Distinct().ToList();

                    if (endPoints.Count != 2) continue;

                    // With exactly two vertices, this loop body runs once, for the pair.
                    for (var j = 0; j < endPoints.Count - 1; j++)
                    {
                        var vertexOne = endPoints[j];
                        if (vertexOne == null) continue;
                        var vertexTwo = endPoints[j + 1];
                        if (vertexTwo == null) continue;

                        var creases = editor.DrawSplitLine(vertexOne, vertexTwo);
                        if (creases.Size >= 2)
                            RegisterCreaseVertices(creases);
                    }
                }
            }

            if (hasStarted)
                transaction.Commit();
        }
    }

    public IList<Line> GetCreaseLines()
    {
        if (!IsElementValid())
            return new List<Line>();

        return ReadCreaseLines();
    }

    /// <summary>
    /// Unlike most public methods it does not check IsElementValid, so toposolid must be set before
    /// it is called. Creases without a curve are skipped.
    /// </summary>
    public IList<CreaseLine> GetCreases()
    {
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            if (!editor.IsEnabled)
                InitEditor(editor);

            return editor.SlabShapeCreases.Cast<SlabShapeCrease>().Where(c => c.Curve != null)
                .Select(ToCreaseLine).ToList();
        }
    }

    /// <summary>
    /// Picks one vertex per line and runs those nodes through the node validator. Null nodes are
    /// then dropped and the remaining positions are re-submitted as points.
    /// </summary>
    public void RemoveLineVertices(IList<Line> lines)
    {
        if (!IsElementValid())
            return;

        if (!lines.Any())
            return;

        var nodes = GetSplitVertexNodes(lines);
        if (!nodes.Any())
            return;

        ProcessNodes(nodes);
        AddPoints(nodes.Where(n => n != null).Select(n => n.__ncdef21ae084d37dc8e89f513()).ToList());
    }

    /// <summary>
    /// Counts only interior vertices and returns 0 for an invalid element.
    /// </summary>
    public int GetInteriorVertexCount()
    {
        if (!IsElementValid())
            return 0;

        using (var editor = toposolid.GetSlabShapeEditor())
        {
            if (!editor.IsEnabled)
                InitEditor(editor);

            return editor.SlabShapeVertices.Cast<SlabShapeVertex>()
                .Count(v => v.VertexType == SlabShapeVertexType.Interior);
        }
    }

    /// <summary>
    /// Passes the value to Toposolid.Simplify in its own transaction, which is started
    /// unconditionally.
    /// </summary>
    public void SetElevationOffset(double value)
    {
        if (!IsElementValid())
            return;

        using (var transaction = new Transaction(Document))
        {
            transaction.Start(StringResolver.Lookup2(-1193620944));
            toposolid.Simplify(value);
            transaction.Commit();
        }
    }

    public void AddVisualisationListener(Action<BufferType, IList<VisualisationData>> listener)
    {
        visualisationRequested += listener;
    }

    public void RemoveVisualisationListener(Action<BufferType, IList<VisualisationData>> listener)
    {
        visualisationRequested -= listener;
    }

    /// <summary>
    /// Deletes the element from the document passed in, not from the Document property.
    /// </summary>
    public void DeleteSurface(Document document)
    {
        if (!IsElementValid())
            return;

        using (var transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193620569));
            document.Delete(_elementId);
            transaction.Commit();
        }
    }

    /// <summary>
    /// For each line whose two ends both snap to vertices, one end is chosen, preferring an
    /// Interior vertex. Lines touching an already chosen vertex are skipped, so adjacent lines do
    /// not select the same corner region twice.
    /// </summary>
    private IList<nb> GetSplitVertexNodes(IList<Line> lines)
    {
        var nodes = new List<nb>();
        using (GetPreparedEditor())
        {
            var selected = new HashSet<SlabShapeVertex>();
            foreach (var line in lines)
            {
                var vertices = GetLineVertices(line);
                if (vertices.Count != 2)
                    continue;

                if (vertices.Any(selected.Contains))
                    continue;

                var vertex = vertices.FirstOrDefault(v => v.VertexType == SlabShapeVertexType.Interior) ??
                             vertices.FirstOrDefault();
                selected.Add(vertex);
            }

            // FindSegment may return null for a vertex with no segment; callers drop null nodes.
            nodes = selected.Select(ToSegment).ToList();
        }

        return nodes;
    }

    private IList<SlabShapeVertex> GetLineVertices(Line line)
    {
        return Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(GetVertex).Where(v => v != null).ToList();
    }

    /// <summary>
    /// Collects the crease curves as straight lines, dropping degenerate ones.
    /// </summary>
    private IList<Line> ReadCreaseLines()
    {
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            InitEditor(editor);
            return editor.SlabShapeCreases.Cast<SlabShapeCrease>()
                .Where(c => c != null)
                .Select(c => c.Curve)
                .Where(c => c != null)
                .Select(ToLine)
                .Where(l => l != null)
                .ToList();
        }
    }

    /// <summary>
    /// Replaces each curve with a bound line through its endpoints, returning null when the ends
    /// are closer than about 0.00328.
    /// </summary>
    private Line ToLine(Curve curve)
    {
        var endPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        if (endPoints[0].DistanceTo(endPoints[1]) < 0.0032808398950131233)
            return null;

        return Line.CreateBound(endPoints[0], endPoints[1]);
    }

    /// <summary>
    /// Makes sure every crease endpoint has a segment, creating and converting one through
    /// pointFactory when segmentManager has none at that position.
    /// </summary>
    private void RegisterCreaseVertices(SlabShapeCreaseArray creases)
    {
        var points = creases.Cast<SlabShapeCrease>()
            .Select(c => c.Curve)
            .Where(c => c != null)
            .SelectMany(c => GetEndPoints(c))
            .ToList();

        foreach (var point in points)
        {
            if (segmentManager.__n72491f9d5d916b33586da6d4(point) == null)
            {
                var segment = pointFactory.__n32ea88cbd6c4ceeaccfa5890(Document, point, true);
                segmentManager.ConvertLines(new List<nb> { segment });
            }
        }
    }

    private IList<XYZ> GetEndPoints(Curve curve)
    {
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
    }

    private nb FindSegment(XYZ point)
    {
        return segmentManager.__n72491f9d5d916b33586da6d4(point);
    }

    /// <summary>
    /// Each subdivision element is looked up in the view's document to read its box in that view.
    /// </summary>
    private IList<BoundingBoxXYZ> GetSubdivisionBoxes(View view)
    {
        return toposolid.GetSubDivisionIds()
            .Select(id => view.Document.GetElement(id))
            .Select(e => e.get_BoundingBox(view))
            .ToList();
    }

    /// <summary>
    /// Edges shared by two faces are collected once before conversion, then each curve is
    /// flattened.
    /// </summary>
    private IList<Curve> GetEdgeCurves(IList<Face> faces)
    {
        return faces
            .SelectMany(f => f.EdgeLoops.Cast<EdgeArray>().SelectMany(l => l.Cast<Edge>()))
            .ToHashSet()
            .Select(e => e.AsCurve())
            .Select(c => GeomUtils.FlatCurve(c))
            .ToList();
    }

    private IList<Face> GetSolidFaces()
    {
        if (!IsElementValid())
            return new List<Face>();

        // Geometry is taken with default Options and an identity transform, and only solids
        // contribute faces.
        return toposolid.get_Geometry(new Options()).GetTransformed(Transform.Identity)
            .Where(o => o is Solid)
            .Cast<Solid>()
            .SelectMany(s => s.Faces.Cast<Face>())
            .Where(f => f != null)
            .ToList();
    }

    /// <summary>
    /// An edge counts as outer when at least one of its two adjacent faces lies outside the given
    /// set. For example, with two adjacent top faces, their shared edge is excluded.
    /// </summary>
    private IList<Curve> GetOuterCurves(IList<Face> faces)
    {
        var faceSet = faces.ToHashSet();
        var edges = faces
            .Select(f => f.EdgeLoops)
            .SelectMany(l => l.Cast<EdgeArray>())
            .SelectMany(a => a.Cast<Edge>())
            .ToHashSet()
            .ToList();

        var curves = new List<Curve>();
        foreach (var edge in edges)
        {
            if (!Enumerable.Range(0, 2).Select(edge.GetFace).All(faceSet.Contains))
                curves.Add(edge.AsCurve());
        }

        return curves;
    }

    /// <summary>
    /// Resolves the references returned by HostObjectUtils.GetTopFaces to Face objects, dropping
    /// anything that is not a face.
    /// </summary>
    protected IList<Face> GetTopFaces()
    {
        return HostObjectUtils.GetTopFaces(toposolid)
            .Select(r => toposolid.GetGeometryObjectFromReference(r))
            .Where(o => o is Face)
            .Cast<Face>()
            .ToList();
    }

    /// <summary>
    /// Rebuilds vertDic and returns true only when pt matches a Corner or Edge vertex. It returns
    /// false for interior vertices, for points with no matching vertex, and for an invalid element.
    /// </summary>
    public bool IsNotInDistance(XYZ pt)
    {
        if (!IsElementValid())
            return false;

        using (var editor = toposolid.GetSlabShapeEditor())
        {
            InitEditor(editor);
            vertDic = GetVertDic(editor);
            var vertex = GetVertex(pt);
            if (vertex == null) return false;

            return vertex.VertexType.Equals(SlabShapeVertexType.Corner) ||
                   vertex.VertexType.Equals(SlabShapeVertexType.Edge);
        }
    }

    public bool ProcessNodes(IList<nb> nodes)
    {
        return nodeValidator(nodes);
    }

    /// <summary>
    /// Always edits the outline and always reports success.
    /// </summary>
    protected bool EditNodes(IList<nb> nodes)
    {
        var points = ToPoints(nodes);
        return EditOutline(points);
    }

    /// <summary>
    /// Builds a path from the given points against the current vertices and recreates the element
    /// from it. The result is true even when creation failed; in that case the unchanged id leaves
    /// the old element in place.
    /// </summary>
    private bool RebuildFromPoints(IList<XYZ> pts)
    {
        var existing = GetPts();
        var path = pathBuilder.BuildPath(pts, existing, false, 1e-05);
        var oldId = _elementId;
        var lines = GetCreases().Select(c => c.Line).ToList();
        CreateToposolid(path);
        if (_elementId.Equals(oldId))
            return true;

        DeleteElement(oldId);
        DrawSplitLines(lines);
        return true;
    }

    private bool EditOutline(IList<XYZ> pts)
    {
        var remaining = TransformPoints(pts);
        ReplaceOutline(remaining);
        return true;
    }

    private bool HasSketchCurves(IList<XYZ> pts)
    {
        return sketchCurves.FindSketchCurves(pts).Any();
    }

    /// <summary>
    /// De-duplicates the path at about 0.00328, flattens it, and closes it into a loop. If IFC
    /// validation rejects the loop, the whole toposolid is deleted instead of edited. Otherwise the
    /// loop becomes the sketch and the matched points are re-submitted and creased.
    /// </summary>
    private void ReplaceOutline(IList<XYZ> pts)
    {
        if (!pts.Any())
            return;

        var existing = GetPts();
        var path = pathBuilder.BuildPath(pts, existing, false, 1e-05);
        var distinct = xyzComparer.InitialiseAndDistinct(path, 0.0032808398950131233, true);
        var flattened = pointTransformer.TransformPoints(Document, distinct)
            .Select(sketchCurves.FlattenToPlane).ToList();
        var loop = CreateClosedLoop(flattened);
        if (!IsValid(loop))
        {
            DeleteToposolid();
            return;
        }

        var creases = GetCreases();
        sketchCurves.ApplyCurveLoop(loop);
        var newPoints = GetPts();
        var rebuilt = pathBuilder.BuildPath(newPoints, path, false, 1e-05);
        AddPoints(rebuilt);
        RestoreCreases(rebuilt, creases);
    }

    /// <summary>
    /// Returns an empty list when no transform delegate is set, unlike FilterPoints, which returns
    /// its input.
    /// </summary>
    private IList<XYZ> TransformPoints(IList<XYZ> pts)
    {
        return pointsTransform?.Invoke(pts) ?? new List<XYZ>();
    }

    /// <summary>
    /// Points already on the sketch are returned as handled. The rest are added to the sketch, then
    /// all vertices plus those points are matched against the previous vertices and re-submitted.
    /// </summary>
    private IList<XYZ> ExtendSketch(IList<XYZ> pts)
    {
        var (remaining, handled) = SplitBySketch(pts);
        if (!remaining.Any())
            return handled;

        var creases = GetCreases();
        var existing = GetPts();
        sketchCurves.ApplyCurves(remaining);
        var allPoints = GetPts().Concat(remaining).ToList();
        var path = pathBuilder.BuildPath(allPoints, existing, false, 1e-05);
        AddPoints(path);
        RestoreCreases(path, creases);
        return handled;
    }

    /// <summary>
    /// The first item holds the points not on the sketch and the second holds the points on it.
    /// </summary>
    private (IList<XYZ>, IList<XYZ>) SplitBySketch(IList<XYZ> pts)
    {
        var handled = sketchCurves.GetPointsOnSketch(pts);
        return (pts.Except(handled).ToList(), handled);
    }

    /// <summary>
    /// Starts its transaction unconditionally and deletes the current element.
    /// </summary>
    private void DeleteToposolid()
    {
        using (var transaction = new Transaction(Document))
        {
            BindTransaction(transaction);
            transaction.Start(StringResolver.Lookup2(-1193620923));
            Document.Delete(toposolid.Id);
            transaction.Commit();
        }
    }

    /// <summary>
    /// A null or empty loop is invalid. Otherwise the loop is valid only when
    /// ExporterIFCUtils.ValidateCurveLoops returns exactly one loop, and any exception counts as
    /// invalid.
    /// </summary>
    private bool IsValid(CurveLoop a)
    {
        if (a is null || !a.Any()) return false;
        try
        {
            var ptsCurvesLoops = ExporterIFCUtils.ValidateCurveLoops(new List<CurveLoop> { a }, XYZ.BasisZ);
            var isValid = ptsCurvesLoops.Count == 1;
            return isValid;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// False when pt matches no vertex. vertDic must already be current.
    /// </summary>
    private bool IsOfType(XYZ pt, IList<SlabShapeVertexType> types)
    {
        var vertex = GetVertex(pt);

        if (vertex is null) return false;

        return types.Contains(vertex.VertexType);
    }

    /// <summary>
    /// Snaps a point to the nearest vertex within 1e-05 and returns that vertex's position, or null
    /// when none matches.
    /// </summary>
    public XYZ GetVertexPosition(XYZ editingPt)
    {
        if (!IsElementValid())
            return null;

        using var editor = toposolid.GetSlabShapeEditor();
        InitEditor(editor);
        vertDic = GetVertDic(editor);
        var vertex = GetVertex(editingPt);
        return vertex?.Position;
    }

    /// <summary>
    /// Nothing is done when the editor is already enabled. Inside an open transaction the editor is
    /// enabled and the document regenerated directly; otherwise that work is wrapped in a
    /// transaction of its own.
    /// </summary>
    private void InitEditor(SlabShapeEditor editor)
    {
        if (editor.IsEnabled) return;
        if (Document.IsModifiable)
        {
            RegenerateFromEditor(editor);
            return;
        }

        InitFromEditor(editor);
    }

    private void InitFromEditor(SlabShapeEditor editor)
    {
        using (var transaction = new Transaction(Document))
        {
            transaction.Start(StringResolver.Lookup2(-1193620991));
            RegenerateFromEditor(editor);
            transaction.Commit();
        }
    }

    private void RegenerateFromEditor(SlabShapeEditor editor)
    {
        editor.Enable();
        Document.Regenerate();
    }

    /// <summary>
    /// Takes the edges of the top faces once each, flattens them, and keeps only straight lines.
    /// </summary>
    public IList<Curve> GetTopLineTriangles()
    {
        if (!IsElementValid())
            return new List<Curve>();

        var faces = HostObjectUtils.GetTopFaces(toposolid)
            .Select(r => toposolid.GetGeometryObjectFromReference(r))
            .Where(o => o is Face)
            .Cast<Face>()
            .ToList();
        var curves = faces.SelectMany(GetFaceEdges).ToHashSet().Select(e => e.AsCurve()).ToList();
        return GeomUtils.FlatCurves(curves)
            .Where(x => x is Line).ToList();
    }

    /// <summary>
    /// Delegates to the sketch editor, while GetTolerance returns the field.
    /// </summary>
    public double GetSketchTolerance()
    {
        return sketchCurves.GetTolerance();
    }

    /// <summary>
    /// Keeps the nodes whose position matches a Corner or Edge vertex, after vertDic has been
    /// refreshed.
    /// </summary>
    public IList<nb> GetDrawablePoints(IList<nb> pts)
    {
        using (GetPreparedEditor())
        {
            var types = new List<SlabShapeVertexType> { SlabShapeVertexType.Corner, SlabShapeVertexType.Edge };
            return pts.Select(p => (p, p.__ncdef21ae084d37dc8e89f513()))
                .Where(t => IsOfType(t.Item2, types))
                .Select(t => t.Item1)
                .ToList();
        }
    }

    public double GetTolerance()
    {
        return tolerance;
    }

    public bool AreValid(IList<XYZ> pts)
    {
        // Reports false when no predicate delegate is set.
        return pointsPredicate?.Invoke(pts) ?? false;
    }

    /// <summary>
    /// Writes the points into the sketch, then matches the new vertices plus those points back to
    /// the previous vertices, re-submits them and redraws creases. It always returns true.
    /// </summary>
    private bool AppendToOutline(IList<XYZ> pts)
    {
        var existing = GetPts();
        var creases = GetCreases();
        sketchCurves.SetPoints(pts);
        var allPoints = GetPts().Concat(pts).ToList();
        var path = pathBuilder.BuildPath(allPoints, existing, false, 1e-05);
        AddPoints(path);
        RestoreCreases(path, creases);
        return true;
    }

    /// <summary>
    /// True when no point failed to delete. This also holds for an invalid element, because
    /// TryDeletePoints then returns an empty list.
    /// </summary>
    private bool CanDeleteAll(IList<XYZ> pts)
    {
        return !TryDeletePoints(pts).Any();
    }

    public IList<CurveLoop> GetCurveLoops()
    {
        if (!IsElementValid())
            return new List<CurveLoop>();

        return sketchCurves.GetCurveLoops();
    }

    private IList<Edge> GetFaceEdges(Face face)
    {
        return face.EdgeLoops.Cast<EdgeArray>().SelectMany(l => l.Cast<Edge>()).ToList();
    }

    /// <summary>
    /// Shifts every vertex by offset, keeping heights relative to the element. For example, a
    /// vertex at Z 12 on an element at elevation 10 with offset 0.5 becomes 2.5. Offsets below
    /// 1e-05 are ignored, and no transaction is opened here.
    /// </summary>
    public void AdjustElevation(double offset)
    {
        if (Math.Abs(offset) < 1e-05)
            return;

        var toposolidElevation = GetElevation();
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            InitEditor(editor);
            foreach (var vertex in editor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList())
                editor.ModifySubElement(vertex, vertex.Position.Z - toposolidElevation + offset);
        }
    }

    /// <summary>
    /// Any classification other than Edit or Rebuild throws.
    /// </summary>
    protected void RoutePoints(IList<XYZ> pts)
    {
        if (!IsElementValid())
            return;

        switch (pointsRouter(pts))
        {
            case PointClassification.Edit:
                AddPointsInside(pts);
                return;
            case PointClassification.Rebuild:
                RebuildWithPoints(pts);
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Rebuild is chosen when the element has at most 1000 vertices, when 100 or more points
    /// arrive, or when any point is off the top faces. For example, 1500 vertices and 20 points
    /// that all lie on faces give Edit.
    /// </summary>
    private PointClassification ClassifyForRoute(IList<XYZ> pts)
    {
        if (GetPts().Count <= 1000 || pts.Count >= 100 || !AreOnFaces(pts))
            return PointClassification.Rebuild;

        return PointClassification.Edit;
    }

    /// <summary>
    /// CheckFaces yields one nullable result per point, and every point needs a value.
    /// </summary>
    private bool AreOnFaces(IList<XYZ> pts)
    {
        var faces = GetTopFaces();
        return angleCalculator.CheckFaces(pts, faces).All(e => e.HasValue);
    }

    /// <summary>
    /// The nodes are converted to points once, and those points are used both to classify and to
    /// edit or rebuild.
    /// </summary>
    protected bool EditOrRebuildNodes(IList<nb> nodes)
    {
        var points = ToPoints(nodes);
        switch (ClassifyPoints(points))
        {
            case PointClassification.Edit:
                return EditOutline(points);
            case PointClassification.Rebuild:
                return RebuildFromPoints(points);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private PointClassification ClassifyPoints(IList<XYZ> pts)
    {
        return pointsClassifier(pts);
    }

    /// <summary>
    /// Rebuild is chosen when any point is already on the sketch, when the element has at most 1000
    /// vertices, when 100 or more points are off the sketch, or when those points hit sketch
    /// curves.
    /// </summary>
    protected PointClassification ClassifyForEdit(IList<XYZ> pts)
    {
        var (remaining, handled) = SplitBySketch(pts);
        var existing = GetPts();
        if (handled.Any() || existing.Count <= 1000 || remaining.Count >= 100 || HasSketchCurves(remaining))
            return PointClassification.Rebuild;

        return PointClassification.Edit;
    }

    /// <summary>
    /// A single Corner match is enough to force a rebuild.
    /// </summary>
    protected PointClassification ClassifyByVertexType(IList<XYZ> pts)
    {
        using (GetPreparedEditor())
        {
            foreach (var point in pts)
            {
                var vertex = GetVertex(point);
                if (vertex != null && vertex.VertexType.Equals(SlabShapeVertexType.Corner))
                    return PointClassification.Rebuild;
            }
        }

        return PointClassification.Edit;
    }

    /// <summary>
    /// Deletes each matching vertex inside one group. A point with no matching vertex is neither
    /// deleted nor reported. If topoFailures flags a failure, the whole group is rolled back and
    /// every input point is returned as failed.
    /// </summary>
    private IList<XYZ> TryDeletePoints(IList<XYZ> pts)
    {
        var failedPoints = new List<XYZ>();
        if (!IsElementValid())
            return failedPoints;

        using (var transactionGroup = new TransactionGroup(Document))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193620923));
            using (var transaction = new Transaction(Document))
            {
                BindTransaction(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620763));
                using (var editor = GetPreparedEditor())
                {
                    foreach (var point in pts)
                    {
                        var vertex = GetVertex(point);
                        if (vertex != null && !editor.DeletePoint(vertex))
                            failedPoints.Add(point);
                    }
                }

                transaction.Commit();
            }

            if (topoFailures.IsSlabShapeEditorFailed)
            {
                transactionGroup.RollBack();
                return pts;
            }

            transactionGroup.Assimilate();
        }

        return failedPoints;
    }

    private IList<XYZ> ToPoints(IList<nb> nodes)
    {
        return nodes.Where(n => n != null).Select(n => n.__ncdef21ae084d37dc8e89f513()).ToList();
    }

    /// <summary>
    /// Points outside the footprint after trimming are rejected up front. The trimmed points are
    /// added in bulk, and any that AddStuff reports are appended to the rejected list.
    /// </summary>
    protected IList<XYZ> ApplyPointRemoval(IList<XYZ> pts)
    {
        if (!pts.Any())
            return new List<XYZ>();

        var trimmed = TrimToFootprint(pts);
        var rejected = pts.Except(trimmed).ToList();
        using (var transaction = new Transaction(Document))
        {
            var hasStarted = !Document.IsModifiable;
            BindTransaction(transaction);
            if (hasStarted)
                transaction.Start(StringResolver.Lookup2(-1193620904));

            using (var editor = toposolid.GetSlabShapeEditor())
            {
                InitEditor(editor);
                var failed = AddStuff(editor, trimmed);
                rejected.AddRange(failed);
            }

            if (hasStarted)
                transaction.Commit();

            return rejected;
        }
    }

    /// <summary>
    /// Retries editor.AddPoints after each exception, reading the failing index from the message,
    /// recording that point, and continuing with the points after it. For example, with five points
    /// and index 2, vectors[2] is recorded and the retry uses vectors[3] and vectors[4]. An
    /// unreadable index, or an index at or past the last point, ends the loop.
    /// </summary>
    private IList<XYZ> AddStuff(SlabShapeEditor editor, IList<XYZ> points)
    {
        if (!points.Any())
            return new List<XYZ>();

        var vectors = points.ToList();
        var problematicPoints = new List<XYZ>();

        while (!CollectionHelper.IsNullOrEmpty(vectors))
        {
            try
            {
                editor.AddPoints(vectors);
                break;
            }
            catch (Exception e)
            {
                var indexReached = GetIndex(e.Message);
                if (indexReached == null)
                    return problematicPoints;
                if (indexReached.Value >= 0 && indexReached.Value < vectors.Count)
                    problematicPoints.Add(vectors[indexReached.Value]);
                if (indexReached.Value + 1 > vectors.Count - 1)
                    return problematicPoints;
                // The count simplifies to vectors.Count - index - 1, which is the tail after the
                // failing point.
                vectors = vectors.GetRange(indexReached.Value + 1, vectors.Count - 1 - (indexReached.Value + 1) + 1);
            }
        }

        return problematicPoints;
    }

    /// <summary>
    /// Finds the first word containing "index", ignoring case, and parses the following word as an
    /// integer. Returns null when there is no such word, when it is the last word, or when the next
    /// word is not a bare integer, such as "7." with a trailing period.
    /// </summary>
    private int? GetIndex(string message)
    {
        var messageElements = message.Split(' ').ToList();
        var target = messageElements.FirstOrDefault(i => i.ToLowerInvariant().Contains("index"));
        if (target is null)
            return null;
        var index = messageElements.IndexOf(target) + 1;
        if (index > messageElements.Count - 1) return null;
        if (!int.TryParse(messageElements[index], out var number))
            return null;
        return number;
    }

    /// <summary>
    /// Flattened footprint edges from every loop serve as the boundary that the points are extended
    /// against.
    /// </summary>
    private IList<XYZ> TrimToFootprint(IList<XYZ> pts)
    {
        var curves = GetFootprints()
            .SelectMany(c => c)
            .Select(c => GeomUtils.FlatCurve(c))
            .Where(c => c != null)
            .ToList();
        return pointTrimmer.ExtendPoints(pts, curves);
    }

    /// <summary>
    /// Elevations are absolute and paired by index with pts. Each round applies the longest leading
    /// run that succeeds, and processing continues from there. When not even the first point can be
    /// applied, it is dropped so the loop always progresses.
    /// </summary>
    public void Modify(IList<XYZ> pts, IList<double> elevations)
    {
        var vectors = pts;
        var accelerations = elevations;

        if (!IsElementValid())
            return;

        if (!vectors.Any())
            return;

        var elevation = GetElevation();
        InitEditor(toposolid.GetSlabShapeEditor());
        // Called for its side effect of rebuilding vertDic before the trials look up vertices.
        GetPreparedEditor();

        var vectorsToBeProessed = vectors.ToList();
        var accelerationsToBeProcessed = accelerations.ToList();

        while (!CollectionHelper.IsNullOrEmpty(vectorsToBeProessed))
        {
            var lastIndex =
                GetLastIndex(vectorsToBeProessed, accelerationsToBeProcessed, elevation);
            vectorsToBeProessed = vectorsToBeProessed.GetRange(lastIndex, vectorsToBeProessed.Count - lastIndex);
            accelerationsToBeProcessed =
                accelerationsToBeProcessed.GetRange(lastIndex, accelerationsToBeProcessed.Count - lastIndex);
            if (lastIndex != 0) continue;

            vectorsToBeProessed.RemoveAt(0);
            accelerationsToBeProcessed.RemoveAt(0);
        }
    }

    /// <summary>
    /// Bisects for the longest prefix whose trial succeeds, and successful trials stay applied. For
    /// example, with 8 failing points the next size is 4; if 4 succeed, 6 is tried; if 6 fails, 5
    /// is tried; if 5 succeeds, 5 is returned. A single failing point returns 0.
    /// </summary>
    private int GetLastIndex(List<XYZ> vectors, List<double> elevations, double elevation)
    {
        var numberOfPoints = vectors.Count;
        var lowestIndex = 0;
        var highestIndex = 0;

        do
        {
            var newVectors = vectors.GetRange(0, numberOfPoints);
            var newElevations = elevations.GetRange(0, numberOfPoints);

            var isDone = TrimAndElevate(newVectors, newElevations, elevation);

            if (isDone)
                lowestIndex = numberOfPoints;
            else
                highestIndex = numberOfPoints;

            if (lowestIndex == vectors.Count)
                return numberOfPoints;

            if (highestIndex - lowestIndex == 1)
            {
                if (isDone)
                    return numberOfPoints;

                return numberOfPoints - 1;
            }

            numberOfPoints = (highestIndex + lowestIndex) / 2;
        } while (numberOfPoints != 0);

        return 0;
    }

    /// <summary>
    /// Applies one prefix of elevations in a trial group. The group is assimilated when
    /// topoFailures reports no shape-editor failure and rolled back otherwise, and the result tells
    /// which happened.
    /// </summary>
    private bool TrimAndElevate(List<XYZ> vectors, List<double> elevations, double elevation)
    {
        using (var transactionGroup = new TransactionGroup(Document))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193620745));
            using (var transaction = new Transaction(Document))
            {
                tryCountProvider.OnStop();
                tryCountProvider.OnIdle();
                topoFailures.Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620745));
                var editor = toposolid.GetSlabShapeEditor();
                InitEditor(editor);

                for (var i = 0; i < vectors.Count; i++)
                {
                    var vector = vectors[i];
                    var vertex = GetVertex(vector);
                    if (vertex != null)
                        editor.ModifySubElement(vertex, elevations[i] - elevation);
                }

                transaction.Commit();
            }

            var isSuccess = !topoFailures.IsSlabShapeEditorFailed;

            if (isSuccess)
                transactionGroup.Assimilate();
            else
                transactionGroup.RollBack();

            return isSuccess;
        }
    }

    /// <summary>
    /// Splits along the lines in bisected batches like Modify. A batch that Split reports as not
    /// allowed makes GetLastIndex return the full count, which ends processing of all remaining
    /// lines.
    /// </summary>
    public void ApplyLinesWithCut(IList<Line> lines, bool isCutting)
    {
        if (!IsElementValid())
            return;

        if (!lines.Any())
            return;

        var linesToBeProcessed = lines.ToList();
        while (!CollectionHelper.IsNullOrEmpty(linesToBeProcessed))
        {
            var lastIndex = GetLastIndex(linesToBeProcessed, isCutting);
            linesToBeProcessed = linesToBeProcessed.GetRange(lastIndex, linesToBeProcessed.Count - lastIndex);
            if (lastIndex != 0) continue;

            linesToBeProcessed.RemoveAt(0);
        }
    }

    /// <summary>
    /// Same bisection as the elevation overload, except that a disallowed cut returns lines.Count
    /// at once.
    /// </summary>
    private int GetLastIndex(List<Line> lines, bool isCutting)
    {
        var numberOfLines = lines.Count;
        var lowestIndex = 0;
        var highestIndex = 0;

        do
        {
            var newLines = lines.GetRange(0, numberOfLines);

            var (isDone, isAllowed) = Split(newLines, isCutting);
            if (!isAllowed)
                return lines.Count;

            if (isDone)
                lowestIndex = numberOfLines;
            else
                highestIndex = numberOfLines;

            if (lowestIndex == lines.Count)
                return numberOfLines;

            if (highestIndex - lowestIndex == 1)
            {
                if (isDone)
                    return numberOfLines;

                return numberOfLines - 1;
            }

            numberOfLines = (highestIndex + lowestIndex) / 2;
        } while (numberOfLines != 0);

        return 0;
    }

    /// <summary>
    /// Returns (success, allowed). When cutting, a cutting failure returns (false, false) before
    /// either Assimilate or RollBack is called. Otherwise the group is kept only when no
    /// shape-editor failure was flagged.
    /// </summary>
    private (bool, bool) Split(List<Line> lines, bool isCutting)
    {
        using (var transactionGroup = new TransactionGroup(Document))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193620745));
            using (var transaction = new Transaction(Document))
            {
                tryCountProvider.OnStop();
                topoFailures.Set(transaction);
                tryCountProvider.OnIdle();
                topoFailures.Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620952));

                var editor = GetPreparedEditor();
                foreach (var line in lines)
                {
                    var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(GetVertex)
                        .Where(v => v != null).Distinct().ToList();

                    if (endPoints.Count != 2) continue;

                    for (var j = 0; j < endPoints.Count - 1; j++)
                    {
                        var vertexOne = endPoints[j];
                        if (vertexOne == null) continue;
                        var vertexTwo = endPoints[j + 1];
                        if (vertexTwo == null) continue;

                        editor.DrawSplitLine(vertexOne, vertexTwo);
                    }
                }

                transaction.Commit();
            }

            if (isCutting && topoFailures.IsCuttingFailed)
                return (false, false);

            var isSuccess = !topoFailures.IsSlabShapeEditorFailed;

            if (isSuccess)
                transactionGroup.Assimilate();
            else
                transactionGroup.RollBack();

            return (isSuccess, true);
        }
    }

    /// <summary>
    /// Deletes the points in bisected batches. A point whose deletion cannot succeed even alone is
    /// dropped.
    /// </summary>
    public void DeletePoints(IList<XYZ> pts)
    {
        if (!IsElementValid())
            return;

        if (!pts.Any())
            return;

        var ptsToBeProccessed = pts.ToList();
        while (!CollectionHelper.IsNullOrEmpty(ptsToBeProccessed))
        {
            var lastIndex = GetLastIndex(ptsToBeProccessed);
            ptsToBeProccessed = ptsToBeProccessed.GetRange(lastIndex, ptsToBeProccessed.Count - lastIndex);
            if (lastIndex != 0) continue;

            ptsToBeProccessed.RemoveAt(0);
        }
    }

    /// <summary>
    /// Same bisection as the other overloads, applied to TryDeletePts.
    /// </summary>
    private int GetLastIndex(List<XYZ> pts)
    {
        var numberOfPoints = pts.Count;
        var lowestIndex = 0;
        var highestIndex = 0;

        do
        {
            var newPts = pts.GetRange(0, numberOfPoints);

            var isDone = TryDeletePts(newPts);

            if (isDone)
                lowestIndex = numberOfPoints;
            else
                highestIndex = numberOfPoints;

            if (lowestIndex == pts.Count)
                return numberOfPoints;

            if (highestIndex - lowestIndex == 1)
            {
                if (isDone)
                    return numberOfPoints;

                return numberOfPoints - 1;
            }

            numberOfPoints = (highestIndex + lowestIndex) / 2;
        } while (numberOfPoints != 0);

        return 0;
    }

    /// <summary>
    /// The editor from GetPreparedEditor carries a fresh vertDic, so vertices deleted by earlier
    /// kept trials are simply not found.
    /// </summary>
    private bool TryDeletePts(List<XYZ> vectors)
    {
        using (var transactionGroup = new TransactionGroup(Document))
        {
            transactionGroup.Start(StringResolver.Lookup2(-1193620745));
            using (var transaction = new Transaction(Document))
            {
                tryCountProvider.OnStop();
                tryCountProvider.OnIdle();
                topoFailures.Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620763));

                using (var editor = GetPreparedEditor())
                {
                    foreach (var vector in vectors)
                    {
                        var vertex = GetVertex(vector);
                        if (vertex != null)
                            editor.DeletePoint(vertex);
                    }
                }

                transaction.Commit();
            }

            var isSuccess = !topoFailures.IsSlabShapeEditorFailed;

            if (isSuccess)
                transactionGroup.Assimilate();
            else
                transactionGroup.RollBack();

            return isSuccess;
        }
    }

    /// <summary>
    /// Collects the midpoints of creases that lie entirely on the given lines in plan. Those
    /// midpoints are passed to AddLines and then deleted.
    /// </summary>
    public void ProcessLines(IList<Line> lines)
    {
        if (!IsElementValid())
            return;

        if (!lines.Any())
            return;

        var pts = CutThings(lines);
        AddLines(pts);
        DeletePoints(pts);
    }

    private IList<XYZ> CutThings(IList<Line> lines)
    {
        using (var editor = toposolid.GetSlabShapeEditor())
        {
            var tree = GetCreaseTree(editor);
            return lines.SelectMany(l => FindPointsFromTree(l, tree)).ToList();
        }
    }

    /// <summary>
    /// Non-line input after flattening yields nothing. A crease counts only when both of its
    /// endpoints, taken at elevation 0, lie within 1e-05 of the flat line.
    /// </summary>
    private IList<XYZ> FindPointsFromTree(Line line, RTree.RTree<SlabShapeCrease> tree)
    {
        if (!(GeomUtils.FlatCurve(line) is Line curve))
            return new List<XYZ>();

        var area = spatialIndexer.CreateCurveBounds(curve, 0.001);
        var intersectedCreases = tree.Intersects(area);
        return intersectedCreases.Where(c => Definite(curve, c)).Select(GetCreaseMiddlePt).ToList();
    }

    /// <summary>
    /// Averages the two endpoint positions in 3D. For example, (0,0,5) and (4,0,7) give (2,0,6).
    /// </summary>
    private XYZ GetCreaseMiddlePt(SlabShapeCrease crease)
    {
        return crease.EndPoints.Cast<SlabShapeVertex>().Select(v => v.Position)
            .Aggregate((r, pt) => r + pt) * 0.5;
    }

    private bool Definite(Line line, SlabShapeCrease sketches)
    {
        return sketches.EndPoints.Cast<SlabShapeVertex>().Select(p => p.Position)
            .All(p => LineHasPt(line, GeomUtils.SetElevation(p, 0d)));
    }

    private bool LineHasPt(Line curve, XYZ pt)
    {
        return curve.Project(pt).XYZPoint.DistanceTo(pt) < 1e-05;
    }

    /// <summary>
    /// Each crease is stored under bounds built from its endpoint positions with a 0.001 margin;
    /// creases without a curve are left out.
    /// </summary>
    private RTree.RTree<SlabShapeCrease> GetCreaseTree(SlabShapeEditor editor)
    {
        InitEditor(editor);
        var creases = editor.SlabShapeCreases.Cast<SlabShapeCrease>().Where(c => c.Curve != null).ToList();
        var tree = new RTree.RTree<SlabShapeCrease>();
        foreach (var crease in creases)
        {
            var pts = crease.EndPoints.Cast<SlabShapeVertex>().Select(p => p.Position).ToList();
            var area = spatialIndexer.BuildCurveTree2(pts, 0.001);
            tree.Add(area, crease);
        }

        return tree;
    }

    private bool IsCorner(XYZ pt)
    {
        return IsOfType(pt, new List<SlabShapeVertexType> { SlabShapeVertexType.Corner });
    }

    private CreaseLine ToCreaseLine(SlabShapeCrease crease)
    {
        return new CreaseLine(Document, crease);
    }

    private nb ToSegment(SlabShapeVertex vertex)
    {
        return FindSegment(vertex.Position);
    }

    protected delegate void PointsAction(IList<XYZ> points);

    protected delegate PointClassification PointsClassifier(IList<XYZ> points);

    protected delegate bool NodeValidator(IList<nb> nodes);

    protected delegate bool PointsPredicate(IList<XYZ> points);

    protected delegate IList<XYZ> PointsTransform(IList<XYZ> points);
}

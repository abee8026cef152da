/*
 * Aligns the shape of selected floor slabs to the surface described by a set of meshes.
 * RunAlignment drives the flow: it prepares the slabs, optionally resets their shapes, and
 * computes one SlabSurfaceItem per floor inside a transaction that is rolled back. It then asks
 * the user what to do when any item carries a warning, and writes heights and added points in one
 * committed transaction before finishing the slabs in another. During calculation the elevation
 * sampler is loaded with the mesh faces and gives the target Z for vertices, crease crossings and
 * edge points. Shape-editor access, point insertion and vertex indices are looked up by
 * reflection, with fallbacks when a member is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;
using UltimateTopographyEditTool.Tools;

// ReSharper disable HeapView.BoxingAllocation

internal sealed partial class SlabShapeAligner : IAlignmentRunner
{
    /// <summary>
    /// Elevation source shared by every sampling call; it is loaded with mesh faces in CreateItems
    /// and disposed when that method's using block ends, so sampling must happen inside that block.
    /// </summary>
    private readonly ElevationSampler faceSource;
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private readonly ITopoBordersAnalyser _topoBordersAnalyser;
    private readonly IFaceProvider _faceProvider;
    private readonly IRTreeXYZComparer _xyzComparer;
    private readonly IProfileBuilder _profileBuilder;
    private readonly ILogWriter _logWriter;
    private readonly IEdgeExtractor _edgeExtractor;
    private readonly ITransactionConfigurer _transactionConfigurer;
    private readonly ISlabEditUpdater _slabEditUpdater;

    private Document _doc;
    private UIApplication _uiApp;
    /// <summary>
    /// Distance tolerance used for vertex matching by position, point de-duplication, discarding
    /// intersections near curve ends, and the per-item Z fix.
    /// </summary>
    private double _tolerance = 0.0032808398950131233;

    public SlabShapeAligner(ElevationSampler elevationSampler, ISpatialIndexBuilder spatialIndexBuilder,
        ITopoBordersAnalyser topoBordersAnalyser, IFaceProvider faceProvider,
        IRTreeXYZComparer xyzComparer, IProfileBuilder profileBuilder,
        ILogWriter logWriter, IEdgeExtractor edgeExtractor,
        ITransactionConfigurer transactionConfigurer, ISlabEditUpdater slabEditUpdater)
    {
        faceSource = elevationSampler;
        _spatialIndexBuilder = spatialIndexBuilder;
        _topoBordersAnalyser = topoBordersAnalyser;
        _faceProvider = faceProvider;
        _xyzComparer = xyzComparer;
        _profileBuilder = profileBuilder;
        _logWriter = logWriter;
        _edgeExtractor = edgeExtractor;
        _transactionConfigurer = transactionConfigurer;
        _slabEditUpdater = slabEditUpdater;
    }

    /// <summary>
    /// Steps run in a fixed order: the editors are prepared before any reset, and calculation comes
    /// before filtering and applying. An empty result from calculation or filtering returns early,
    /// so FinishSlabs is skipped in that case. The finally block always logs the outer step,
    /// flushes the log and opens a fresh step, even on exceptions or early returns.
    /// </summary>
    public void RunAlignment(UIApplication uiApp, IList<ElementId> floorIds,
        IList<Mesh> meshes, AlignSettings settings)
    {
        if (!IsValidInput(uiApp, floorIds, meshes, settings))
            return;

        Initialize(uiApp);

        WriteLog(settings.ProgressBarTitle);

        var step = _logWriter.CreateStep(StringResolver.Resolve(-531112349), 2);
        try
        {
            PrepareSlabs(floorIds);
            if (settings.ResetShape) ResetShapes(floorIds);
            var calculatedItems = CalculateItems(floorIds, settings, meshes);
            if (!calculatedItems.Any())
                return;

            var alignItems = FilterItems(calculatedItems);
            if (!alignItems.Any()) return;
            ApplyItems(alignItems);
            FinishSlabs(floorIds);
        }
        finally
        {
            _logWriter.LogStep(step);
            _logWriter.Flush();
            _logWriter.CreateStep();
        }
    }

    /// <summary>
    /// Both Start overloads on the updater are called, the parameterless one first, before any
    /// shape change is made.
    /// </summary>
    private void PrepareSlabs(IList<ElementId> floorIds)
    {
        _slabEditUpdater.Start();
        _slabEditUpdater.Start(_doc, floorIds);
    }

    /// <summary>
    /// Runs the updater's Finish inside its own committed transaction, after the applying
    /// transaction has already been committed.
    /// </summary>
    private void FinishSlabs(IList<ElementId> floorIds)
    {
        using var tr = new Transaction(_doc);
        tr.Start(StringResolver.Resolve(-531112332));
        _slabEditUpdater.Finish(_doc, floorIds);
        tr.Commit();
    }

    /// <summary>
    /// All floors are reset in a single configured transaction, so a failure on one floor leaves
    /// none of the resets committed.
    /// </summary>
    private void ResetShapes(IList<ElementId> floorIds)
    {
        using var transaction = new Transaction(_doc);
        _transactionConfigurer.Configure(transaction);
        transaction.Start(StringResolver.Resolve(-531112418));

        foreach (var floorId in floorIds) ResetShape(floorId);
        transaction.Commit();
    }

    /// <summary>
    /// Floors for which no shape editor can be obtained are silently skipped.
    /// </summary>
    private void ResetShape(ElementId elementId)
    {
        var editor = GetEditor(elementId);
        if (editor == null) return;
        EnableEditor(editor);
        editor.ResetSlabShape();
    }

    private void WriteLog(string progressBarTitle)
    {
        _logWriter.WriteLog(_uiApp, progressBarTitle);
    }

    /// <summary>
    /// Every item is written inside one configured transaction that commits only after the last
    /// item. The progress step is sized to the item count.
    /// </summary>
    private void ApplyItems(IList<SlabSurfaceItem> items)
    {
        var step = _logWriter.CreateStep(StringResolver.Resolve(-531112403), items.Count);
        try
        {
            using var transaction = new Transaction(_doc);
            _transactionConfigurer.Configure(transaction);
            transaction.Start(StringResolver.Resolve(-531112387));
            foreach (var item in items) ApplyItem(item);
            transaction.Commit();
        }
        finally
        {
            _logWriter.LogStep(step);
        }
    }

    /// <summary>
    /// Lowering runs only when the minimum-height delta is negative beyond a tiny epsilon; a null
    /// delta compares as false and skips it. Regenerate after lowering makes the lowered shape part
    /// of the document before the target heights and extra points are written. FinishEditing sits
    /// in finally so editing is closed even if writing throws.
    /// </summary>
    private void ApplyItem(SlabSurfaceItem item)
    {
        var step = _logWriter.CreateStep();
        var editor = GetEditor(item.GetElement().Id);
        try
        {
            EnableEditor(editor);
            IList<SlabShapeVertex> vertices = GetVertices(editor);
            var deltaMinZ = item.GetDeltaMinZ();
            if (deltaMinZ < -1e-12)
            {
                //выравнивание минимальной высоты
                item.ResetAdditionalVariables();
                LowerToMinimum(editor, vertices, item);
                _doc.Regenerate();
            }

            ApplyHeights(editor, item, vertices);
            AddPoints(editor, item);
        }
        finally
        {
            FinishEditing(editor);
            _logWriter.LogStep(step);
        }
    }

    /// <summary>
    /// Closes editing through a public instance method found by reflection; it does nothing when
    /// the editor is null or the method does not exist.
    /// </summary>
    private void FinishEditing(SlabShapeEditor editor)
    {
        if (editor == null) return;
        var method = typeof(SlabShapeEditor).GetMethod(StringResolver.Resolve(-531112399),
            BindingFlags.Instance |
            BindingFlags.Public);
        if (method == null) return;
        method.Invoke(editor, new object[0]);
    }

    /// <summary>
    /// Uses the batch insertion method when reflection finds it, otherwise falls back to inserting
    /// points one at a time.
    /// </summary>
    private void AddPoints(SlabShapeEditor editor,
        SlabSurfaceItem item)
    {
        var addPointsMethod = GetAddPointsMethod();
        if (addPointsMethod != null)
        {
            AddPointsAtOnce(editor, item, addPointsMethod);
            return;
        }

        AddPointsOneByOne(editor, item);
    }

    private void AddPointsOneByOne(SlabShapeEditor editor,
        SlabSurfaceItem item)
    {
        var addPointMethod = GetAddPointMethod();

        foreach (var xyz in item.GetCalculatedPoints())
            addPointMethod.Invoke(editor, new object[] { xyz });
    }

    private MethodInfo GetAddPointMethod()
    {
        var method = typeof(SlabShapeEditor).GetMethod(StringResolver.Resolve(-531112253),
            BindingFlags.Instance | BindingFlags.Public);
        return method;
    }

    /// <summary>
    /// Retries the batch insert, each time dropping every point up to and including the failing
    /// index read from the exception message. Example: with 10 points and a reported index 3,
    /// GetRange(4, 6) keeps points 4 to 9 and retries. If the index is 9 or higher, or none can be
    /// read, the loop stops and the remaining points are not added.
    /// </summary>
    private void AddPointsAtOnce(SlabShapeEditor editor,
        SlabSurfaceItem item,
        MethodInfo addPointsMethod)
    {
        var source = item.GetCalculatedPoints().ToList();
        while (source.Count > 0)
            try
            {
                //пытаеимся добавить точки на перекрытие
                addPointsMethod.Invoke(editor, new object[] { source });
                break;
            }
            catch (Exception e)
            {
                //Получение индекса проблемной точки
                var errorIndex = GetErrorIndex((e.InnerException ?? e).Message);
                if (errorIndex == null) break;
                //исключить проблемные точки вместе с дублирующей
                if (errorIndex.Value + 1 > source.Count - 1) break;
                source = source.GetRange(errorIndex.Value + 1, source.Count - 1 - (errorIndex.Value + 1) + 1);
            }
    }

    /// <summary>
    /// Splits the message on spaces, finds the first word that contains the marker in any letter
    /// case, and parses the following word as an integer. Example: words [..., marker, "5", ...]
    /// give 5. It returns null when there is no marker, when the marker is the last word, or when
    /// the next word is not a number.
    /// </summary>
    private int? GetErrorIndex(string message)
    {
        var words = message.Split(' ').ToList();
        var marker = words.FirstOrDefault(x => x.ToLower().Contains("клан"));

        if (marker == null) return null;
        var indexPosition = words.IndexOf(marker) + 1;

        if (indexPosition > words.Count - 1) return null;
        return int.TryParse(words[indexPosition], out var errorPoint)
            ? errorPoint
            : (int?)null;
    }

    private MethodInfo GetAddPointsMethod()
    {
        var mi = typeof(SlabShapeEditor).GetMethod(
            StringResolver.Resolve(-531110790),
            BindingFlags.Instance | BindingFlags.Public);
        return mi;
    }

    /// <summary>
    /// The heights list is built from the item's records in the same order as the matched vertices,
    /// so ModifyVertices can pair them by index.
    /// </summary>
    private void ApplyHeights(SlabShapeEditor editor,
        SlabSurfaceItem item,
        IList<SlabShapeVertex> vertices)
    {
        var floorElevation = item.GetFloorElevation();
        // When index matching is not available, position matching keeps a null entry for records
        // with no vertex within tolerance, so the result still lines up with the heights list.
        var matchedVertices = MatchVertices(item, vertices);
        var heights = item.GetVertices().Select(x => x.Value).ToList();
        ModifyVertices(editor, matchedVertices, heights, floorElevation);
    }

    /// <summary>
    /// Index matching is chosen only when SlabShapeVertex exposes the non-public index property
    /// looked up by reflection; otherwise vertices are matched by nearest position.
    /// </summary>
    private IList<SlabShapeVertex> MatchVertices(SlabSurfaceItem item,
        IList<SlabShapeVertex> vertices)
    {
        var hasIndex = PropertyInfoByReflectionExtention();
        return hasIndex
            ? MatchVerticesByIndex(item, vertices)
            : MatchVerticesByPosition(item, vertices);
    }

    /// <summary>
    /// For each record, candidate vertices come from the R-tree box around the record's position.
    /// Only candidates within the tolerance are kept, and the nearest one wins. The output has
    /// exactly one entry per record, in record order.
    /// </summary>
    private IList<SlabShapeVertex> MatchVerticesByPosition(SlabSurfaceItem item,
        IList<SlabShapeVertex> vertices)
    {
        var matchedVertices = new List<SlabShapeVertex>();
        var vertexTree = _spatialIndexBuilder.BuildCurveTree(vertices, _tolerance);
        foreach (var record in item.GetVertices())
        {
            var area = _spatialIndexBuilder.PointBounds(record.GetPosition(), _tolerance);
            var matchedVertex = vertexTree.Intersects(area)
                .Where(x => x.Position.DistanceTo(record.GetPosition()) <= _tolerance)
                .OrderBy(x => x.Position.DistanceTo(record.GetPosition()))
                .FirstOrDefault();
            if (matchedVertex == null)
            {
                matchedVertices.Add(null);
                continue;
            }
            matchedVertices.Add(matchedVertex);
        }

        return matchedVertices;
    }

    /// <summary>
    /// Keys vertices by their reflected slab index and looks up each record's stored index, giving
    /// one vertex per record in record order.
    /// </summary>
    private IList<SlabShapeVertex> MatchVerticesByIndex(SlabSurfaceItem item,
        IList<SlabShapeVertex> vertices)
    {
        var vertexByIndex =
            vertices.ToDictionary(x => GetSlabIndex(x), x => x);
        var matchedVertices = item.GetVertices().Select(x =>
            vertexByIndex[x.Index]).ToList();
        return matchedVertices;
    }

    private bool PropertyInfoByReflectionExtention()
    {
        var property = typeof(SlabShapeVertex)
            .GetProperty(StringResolver.Resolve(-531112237), BindingFlags.Instance | BindingFlags.NonPublic);
        return property != null;
    }

    /// <summary>
    /// Shifts every current vertex by the same negative delta. Example: Z 10.0 with delta -0.5
    /// becomes 9.5; with floor elevation 9.0, ModifyVertices then passes 0.5. The delta is
    /// nullable, so Value unwraps the sum, and this method is reached only when the delta is
    /// non-null and negative.
    /// </summary>
    private void LowerToMinimum(SlabShapeEditor editor, IList<SlabShapeVertex> vertices,
        SlabSurfaceItem item)
    {
        var offset = item.GetDeltaMinZ();
        var heights = vertices.Select(x => x.Position.Z + offset).Select(x => x.Value).ToList();
        var floorElevation = item.GetFloorElevation();
        ModifyVertices(editor, vertices, heights, floorElevation);
    }

    /// <summary>
    /// Heights are absolute elevations; subtracting the floor elevation turns them into the offset
    /// that ModifySubElement receives. Null vertex entries are skipped, and vertices and heights
    /// must line up index for index.
    /// </summary>
    private void ModifyVertices(SlabShapeEditor editor,
        IList<SlabShapeVertex> vertices, List<double> heights, double floorElevation)
    {
        for (var i = 0; i < vertices.Count; i++)
        {
            var vertex = vertices[i];
            if (vertex == null) continue;
            editor.ModifySubElement(vertex,
                heights[i] - floorElevation);
        }
    }

    /// <summary>
    /// Without warnings, all items pass and no dialog is shown. Cancel returns an empty list, which
    /// makes RunAlignment stop before applying anything. SkipFlagged removes exactly the items that
    /// carry a warning.
    /// </summary>
    private IList<SlabSurfaceItem> FilterItems(IList<SlabSurfaceItem> items)
    {
        var flaggedItems = items.Where(x => x.HasWarning).ToList();
        if (!flaggedItems.Any()) return items;

        switch (AskProfileAction(flaggedItems))
        {
            case AlignAction.Cancel:
                return new List<SlabSurfaceItem>();
            case AlignAction.All:
                return items;
            case AlignAction.SkipFlagged:
                return items.Except(flaggedItems).ToList();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The log is flushed before the profile dialog is built, and it is cleared afterwards whether
    /// or not the dialog throws.
    /// </summary>
    private AlignAction AskProfileAction(IList<SlabSurfaceItem> items)
    {
        _logWriter.Flush();
        try
        {
            return _profileBuilder.BuildProfile(_doc, items);
        }
        finally
        {
            _logWriter.Clear();
        }
    }

    private void FixZDistances(IList<SlabSurfaceItem> items)
    {
        foreach (var item in items) item.FixZDistance(_tolerance);
    }

    private void CalculateHeights(IList<SlabSurfaceItem> items, AlignSettings settings)
    {
        foreach (var item in items) item.Calculate(settings);
    }

    /// <summary>
    /// Items are built and calculated inside a transaction that is always rolled back, so editor
    /// enabling and any document changes made while measuring are undone. Only the computed item
    /// data survives. Items without a value are dropped after the rollback.
    /// </summary>
    private IList<SlabSurfaceItem> CalculateItems(IList<ElementId> floorIds,
        AlignSettings settings,
        IList<Mesh> meshes)
    {
        var step = _logWriter.CreateStep(StringResolver.Resolve(-531112220), floorIds.Count);
        try
        {
            using var tr = new Transaction(_doc);
            tr.Start(StringResolver.Resolve(-531112309));
            var items = CreateItems(floorIds, meshes);
            CalculateHeights(items, settings);
            FixZDistances(items);
            tr.RollBack();
            return items.Where(x => x.HasValue).ToList();
        }
        finally
        {
            _logWriter.LogStep(step);
        }
    }

    /// <summary>
    /// The curve tree and vertex list are built from the meshes before the sampler is loaded. All
    /// sampling for every floor happens inside the using block, and ToList forces the lazy Select
    /// to run before the sampler is disposed.
    /// </summary>
    private IList<SlabSurfaceItem> CreateItems(IList<ElementId> floorIds,
        IList<Mesh> meshes)
    {
        var curveTree = BuildMeshCurveTree(meshes);
        var meshVertices = GetMeshVertices(meshes);
        using (faceSource)
        {
            var faces = GetFaces(meshes);
            faceSource.Load(faces);
            return floorIds.Select(x =>
                    CreateItem(x, curveTree, meshVertices))
                .Where(x => x.HasValue)
                .ToList();
        }
    }

    private IList<Face> GetFaces(IList<Mesh> meshes)
    {
        var faces = meshes.SelectMany(GetMeshFaces).ToList();
        return faces;
    }

    private IList<XYZ> GetMeshVertices(IList<Mesh> meshes) =>
        meshes.SelectMany(x => x.Vertices).ToList();

    /// <summary>
    /// Mesh lines are cast to Curve and nulls are removed before indexing; the tree uses a fixed
    /// 0.001 padding rather than the class tolerance.
    /// </summary>
    private RTree<Curve> BuildMeshCurveTree(IList<Mesh> meshes)
    {
        var curves = meshes.SelectMany(GetMeshLines).ToList()
            .Select(x => (Curve)x)
            .Where(x => x != null).ToList();
        return _spatialIndexBuilder.BuildCurveTree(curves, 0.001);
    }

    /// <summary>
    /// When no editor is found, an empty item is returned at once and the step is not logged.
    /// Otherwise editing is always closed and the step logged in finally.
    /// </summary>
    private SlabSurfaceItem CreateItem(ElementId elementId,
        RTree<Curve> curveTree,
        IList<XYZ> meshVertices)
    {
        var step = _logWriter.CreateStep();
        var slabShapeEditor = GetEditor(elementId);
        if (slabShapeEditor == null) return SlabSurfaceItem.Empty();

        try
        {
            EnableEditor(slabShapeEditor);

            var floor = _doc.GetElement(elementId);
            var vertices = GetVertices(slabShapeEditor);
            var vertexRecords = CreateVertexRecords(vertices);
            var points = CollectPoints(slabShapeEditor, curveTree, meshVertices, floor);
            var item = new SlabSurfaceItem(floor, points, vertexRecords);

            return item;
        }
        finally
        {
            FinishEditing(slabShapeEditor);
            _logWriter.LogStep(step);
        }
    }

    /// <summary>
    /// Crease crossings, sampled mesh vertices and sampled slab edge points are merged into one
    /// list, and points closer than the tolerance are merged by the comparer.
    /// </summary>
    private IList<XYZ> CollectPoints(SlabShapeEditor slabShapeEditor,
        RTree<Curve> curveTree,
        IList<XYZ> meshVertices,
        Element floor)
    {
        var creasePoints = GetCreasePoints(slabShapeEditor, curveTree);
        var surfacePoints = GetSurfacePoints(floor, meshVertices);
        var edgePoints = GetEdgePoints(floor);
        var points = creasePoints.Concat(surfacePoints).Concat(edgePoints)
            .ToList();
        return _xyzComparer.InitialiseAndDistinct(points, _tolerance, true);
    }

    /// <summary>
    /// Slab edges are tessellated into points and sampled; each kept point takes X and Y from the
    /// tessellation and Z from the sampler. Points for which the sampler returns no height are
    /// dropped.
    /// </summary>
    private IList<XYZ> GetEdgePoints(Element floor)
    {
        var edges = GetHostEdges(floor);
        var points = edges.SelectMany(x => x.Tessellate()).ToList();
        return faceSource.Sample(points)
            .Select((height, index) => (height, index))
            .Where(x => x.height.HasValue)
            .Select(x => new XYZ(points[x.index].X, points[x.index].Y, x.height.Value))
            .ToList();
    }

    /// <summary>
    /// Anything that is not a HostObject yields no edges.
    /// </summary>
    private IList<Curve> GetHostEdges(Element floor)
    {
        if (!(floor is HostObject hostObject)) return new List<Curve>();
        return _edgeExtractor.GetEdges(hostObject)
            .Select(x => x.AsCurve())
            .ToList();
    }

    /// <summary>
    /// Creases are flattened before intersection and nulls are discarded. Each crossing with a mesh
    /// curve keeps its X and Y and takes its Z from the sampler, and crossings with no sampled
    /// height are dropped.
    /// </summary>
    private IList<XYZ> GetCreasePoints(SlabShapeEditor slabShapeEditor, RTree<Curve> curveTree)
    {
        var creases = GetCreaseCurves(slabShapeEditor)
            .Select(x => GeomUtils.FlatCurve(x))
            .Where(x => x != null).ToList();
        var points = IntersectCreases(creases, curveTree);
        return faceSource.Sample(points)
            .Select((height, index) => (height, index))
            .Where(x => x.height.HasValue)
            .Select(x => new XYZ(points[x.index].X, points[x.index].Y, x.height.Value))
            .ToList();
    }

    /// <summary>
    /// Each crease queries the mesh curve tree with its own bounds, so only nearby mesh curves are
    /// tested for exact intersection.
    /// </summary>
    private IList<XYZ> IntersectCreases(List<Curve> creases, RTree<Curve> curveTree)
    {
        var intersectionPoints = new List<XYZ>();
        foreach (var crease in creases)
        {
            var bounds = _spatialIndexBuilder.CurveBounds(crease, null);
            var points = curveTree.Intersects(bounds)
                .SelectMany(x => IntersectCurves(crease, x)).ToList();
            intersectionPoints.AddRange(points);
        }

        return intersectionPoints;
    }

    /// <summary>
    /// Intersections within the tolerance of any endpoint of either curve are discarded, so only
    /// interior crossings remain. Example: a crease ending exactly on a mesh edge yields no point
    /// there, because the distance 0 is not greater than the tolerance.
    /// </summary>
    private IList<XYZ> IntersectCurves(Curve firstCurve, Curve secondCurve)
    {
        var intersections = GeometryIntersector.Intersect(firstCurve, secondCurve);
        if (!intersections.Any()) return new List<XYZ>();
        var endPoints =
            GetEndPoints(firstCurve)
                .Concat(GetEndPoints(secondCurve))
                .ToList();
        return intersections
            .Where(point => endPoints.All(endPoint =>
                endPoint.DistanceTo(point) > _tolerance))
            .ToList();
    }

    private IList<XYZ> GetEndPoints(Curve curve)
    {
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
    }

    private IList<Curve> GetCreaseCurves(SlabShapeEditor slabShapeEditor)
    {
        return slabShapeEditor.SlabShapeCreases
            .Cast<SlabShapeCrease>()
            .Select(x => x.Curve)
            .Where(x => x != null)
            .ToList();
    }

    /// <summary>
    /// Records are created only for vertices the sampler can give a height for, so the record list
    /// may be shorter than the vertex list. This is why ApplyHeights matches records back to
    /// vertices instead of using positions in the list.
    /// </summary>
    private IList<SlabVertexRecord> CreateVertexRecords(IList<SlabShapeVertex> vertices)
    {
        var positions = vertices.Select(x => x.Position).ToList();

        return faceSource.Sample(positions)
            .Select((height, index) => (height, index))
            .Where(x => x.height.HasValue)
            .Select(x => new SlabVertexRecord(GetSlabIndex(vertices[x.index]),
                vertices[x.index].Position, x.height.Value)).ToList();
    }

    /// <summary>
    /// Reads the non-public index property by reflection and returns -1 when the property is
    /// missing or returns null.
    /// </summary>
    private int GetSlabIndex(SlabShapeVertex vertex)
    {
        var indexProperty = typeof(SlabShapeVertex)
            .GetProperty(StringResolver.Resolve(-531112237), BindingFlags.Instance | BindingFlags.NonPublic);
        var index = indexProperty?.GetMethod.Invoke(vertex, Array.Empty<object>());
        return index == null ? -1 : Convert.ToInt32(index);
    }

    private IList<SlabShapeVertex> GetVertices(SlabShapeEditor editor)
    {
        var vertices = editor.SlabShapeVertices
            .Cast<SlabShapeVertex>()
            .ToList();
        return vertices;
    }

    /// <summary>
    /// Regenerate follows Enable so the document reflects the enabled editor before its vertices or
    /// creases are read; editors that are already enabled are left untouched.
    /// </summary>
    private void EnableEditor(SlabShapeEditor editor)
    {
        if (editor.IsEnabled)
            return;
        editor.Enable();
        _doc.Regenerate();
    }

    /// <summary>
    /// The method-based lookup is tried first, and the property-based lookup is used only when the
    /// first returns null.
    /// </summary>
    private SlabShapeEditor GetEditor(ElementId elementId)
    {
        return GetEditorFromMethod(elementId) ?? GetEditorFromProperty(elementId);
    }

    private SlabShapeEditor GetEditorFromProperty(ElementId elementId)
    {
        var floor = _doc.GetElement(elementId);
        var property = floor.GetType().GetProperty(StringResolver.Resolve(-531112291),
            BindingFlags.Instance | BindingFlags.Public);
        var editor =
            property?.GetMethod.Invoke(floor, Array.Empty<object>()) as SlabShapeEditor;
        return editor;
    }

    private SlabShapeEditor GetEditorFromMethod(ElementId elementId)
    {
        var floor = _doc.GetElement(elementId);
        var editorMethod = floor.GetType().GetMethod(StringResolver.Resolve(-531112281),
            BindingFlags.Instance | BindingFlags.Public);
        return editorMethod?.Invoke(floor, Array.Empty<object>()) as SlabShapeEditor;
    }

    /// <summary>
    /// Must run before any other step, because every transaction and element lookup uses _doc; it
    /// also initialises shared SlabSurfaceItem state with the application.
    /// </summary>
    private void Initialize(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _uiApp = uiApp;
        SlabSurfaceItem.Initialize(uiApp);
    }

    /// <summary>
    /// Returns false, making RunAlignment a no-op, when the application or settings are null or
    /// either list is empty.
    /// </summary>
    private bool IsValidInput(UIApplication uiApp, IList<ElementId> floorIds,
        IList<Mesh> meshes, AlignSettings settings)
    {
        return uiApp != null &&
               floorIds.Any() &&
               meshes.Any() &&
               settings != null;
    }

    private IEnumerable<Face> GetMeshFaces(Mesh mesh)
    {
        return _faceProvider.GetMeshFaces(mesh);
    }

    private IEnumerable<Line> GetMeshLines(Mesh mesh)
    {
        return _topoBordersAnalyser.GetAllCurves(mesh);
    }
}

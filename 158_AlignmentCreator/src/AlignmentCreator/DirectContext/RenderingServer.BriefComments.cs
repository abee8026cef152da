/*
 * Draws solids into Revit views through DirectContext3D, and holds a midpoint-based curve comparer
 * and two plan geometry helpers for arrow outlines and curve end directions. The constructor reads
 * the active alignment state. When that state has a structure, the constructor records the
 * document, a new server id and a scale taken from the structure's plan extent, then collects view
 * info. Revit calls CanExecute and GetBoundingBox to decide where the server draws, and calls
 * RenderScene for each frame. RenderScene acts only while IsRendering is set, which
 * EnableRendering and DisableRendering toggle. Each frame it rebuilds its buffer storage,
 * triangulates every face of the filtered solids into it and flushes the result as one triangle
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.DirectContext.Data;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;

namespace AlignmentCreator.DirectContext;

/// <summary>
/// Two curves are equal when they are the same object, or when their points at normalized parameter
/// 0.5 lie within the tolerance. Ends and shape are not compared, so two different curves that
/// share a midpoint count as equal.
/// </summary>
internal sealed class CurveEqualityComparer : IEqualityComparer<Curve>
{
    private readonly double _tolerance;

    /// <summary>
    /// The default of 1e-6 is handed unchanged to XYZ.IsAlmostEqualTo.
    /// </summary>
    public CurveEqualityComparer(double tolerance = 1e-06)
    {
        _tolerance = tolerance;
    }

    public bool Equals(Curve? x, Curve? y)
    {
        if (ReferenceEquals(x, y))
            return true;

        // Only one null side can reach this line, because two nulls already matched by reference
        // above. A null curve therefore never equals a real one.
        if (x is null || y is null)
            return false;

        // Вычисляем XYZ-точки вручную
        var xPoint = x.Evaluate(0.5, true);
        var yPoint = y.Evaluate(0.5, true);

        return xPoint.IsAlmostEqualTo(yPoint, _tolerance);
    }

    /// <summary>
    /// Every non-null curve hashes to 17. A HashSet or Dictionary built with this comparer
    /// therefore keeps them all in one bucket and finds a match by calling Equals against each
    /// stored curve, so lookups grow linearly with the count.
    /// </summary>
    public int GetHashCode(Curve obj)
    {
        if (obj is null)
            return 0;

        return 17;
    }
}

internal sealed partial class RenderingServer : IDirectContext3DServer, IExternalServer
{
    /// <summary>
    /// RenderScene reads this flag first. It starts from the constructor argument and is flipped by
    /// EnableRendering and DisableRendering.
    /// </summary>
    public bool IsRendering;
    /// <summary>
    /// π/6 is 30 degrees. GetArrow turns the shaft by this angle each way about the tip to place
    /// the two barbs.
    /// </summary>
    private readonly double     _angleAdjustment = Math.PI / 6; // Корректировка угла для боковых линий
    private readonly ColorWithTransparency _borderLineColor = new ColorWithTransparency(67u, 109u, 152u, 0u);
    /// <summary>
    /// This is assigned only when the constructor finds an active structure; otherwise it stays
    /// null.
    /// </summary>
    private readonly GeometryScaling       _geometryScaling;
    public Document                        ActiveDocument;
    public         UIDocument              ActiveUIDocument;
    private        Guid                    _mServerId;           // Идентификатор сервера
    private        RenderingPassBufferStorage _renderingPassBufferStorage; // Хранилище буферов для первого прохода
    private        RenderingPassBufferStorage _renderingPassBufferStorageTransparent;  // Хранилище буферов для второго прохода
    private        RenderingPassBufferStorage _renderingPassBufferStorageTransparent2; // Хранилище буферов для третьего прохода

    /// <summary>
    /// With no active state or structure, the constructor returns after setting IsRendering. The
    /// document fields stay null and the server id stays Guid.Empty.
    /// </summary>
    public RenderingServer(Document arg, bool enableIfMouseButtonIsHold = false)
    {
        IsRendering = enableIfMouseButtonIsHold;

        var envAlignment = AlignmentStatesManager.ActiveState?.EnvAlignment;
        if (envAlignment?.Structure == null)
        {
            return;
        }
        else
        {
            ActiveDocument  = arg;
            ActiveUIDocument = new UIDocument(arg);
            _mServerId      = Guid.NewGuid();
            var bounds      = AlignmentStatesManager.ActiveState?.EnvAlignment?.Structure.GetBoundingBox();
            // The scale is three times the distance between the Flat forms of the bound corners,
            // with a floor of 10. Corners 5 apart give 15; corners 2 apart give 6, which is raised
            // to 10.
            var sideForScale = bounds!.Min.Flat().DistanceTo(bounds.Max.Flat()) * 3;
            sideForScale = sideForScale < 10 ? 10 : sideForScale;
            _geometryScaling = new GeometryScaling(sideForScale);
            // This runs before any frame. RenderScene looks up each view's UIView in
            // ViewInfoCollector.viewInfos and draws nothing for a view it cannot find there.
            ViewInfoCollector.CollectViewInfos(ActiveUIDocument, null);
        }
    }

    public void EnableRendering() { IsRendering = true; }

    public void DisableRendering() { IsRendering = false; }

    /// <summary>
    /// Orthographic 3D views are accepted at once. Perspective 3D views and all other views fall
    /// through to IsGraphicalView, and a null view gives false.
    /// </summary>
    public bool CanExecute(View arg)
    {
        if (arg is View3D view3D && !view3D.IsPerspective)
        {
            return true;
        }

        return arg?.IsGraphicalView() ?? false;
    }

    public string GetApplicationId() { return string.Empty; }

    /// <summary>
    /// Uses the view's own box, replaced by the section box when a 3D view has one active.
    /// </summary>
    public Outline GetBoundingBox(View arg)
    {
        var boundingBoxXYZ = arg.get_BoundingBox(null);
        if (arg is View3D { IsSectionBoxActive: true } viewInSectionBox)
        {
            boundingBoxXYZ = viewInSectionBox.GetSectionBox();
        }

        // The box's corners are in its own coordinates, so the outline is grown over all eight corners
        // taken through its transform; a moved or rotated box is then bounded where it stands.
        var outline = new Outline(boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min), boundingBoxXYZ.Transform.OfPoint(boundingBoxXYZ.Min));
        // Bits 0, 1 and 2 of i choose Max instead of Min for X, Y and Z. For example, i = 5
        // (binary 101) gives (Max.X, Min.Y, Max.Z). Corner 0 is all Min and already seeds the
        // outline, so the loop starts at 1.
        for (int i = 1; i < 8; i++)
            outline.AddPoint(boundingBoxXYZ.Transform.OfPoint(new XYZ((i & 1) == 0 ? boundingBoxXYZ.Min.X : boundingBoxXYZ.Max.X, (i & 2) == 0 ? boundingBoxXYZ.Min.Y : boundingBoxXYZ.Max.Y, (i & 4) == 0 ? boundingBoxXYZ.Min.Z : boundingBoxXYZ.Max.Z)));
        return outline;
    }

    /// <summary>
    /// The name, description and vendor are fixed text; the server id is the Guid made in the
    /// constructor.
    /// </summary>
    string IExternalServer.GetDescription()     { return "AcadVisualizeHatch"; }
    string IExternalServer.GetName()            { return "AcadVisualizeHatch"; }
    public  Guid           GetServerId()        { return _mServerId; }
    public  ExternalServiceId GetServiceId()     { return ExternalServices.BuiltInExternalServices.DirectContext3DService; }
    public  string GetSourceId()                 { return string.Empty; }
    public  string GetVendorId()                 { return "AcadVisualizeHatch"; }
    /// <summary>
    /// Returning false keeps this server out of the transparent pass, so its drawing happens in the
    /// opaque pass.
    /// </summary>
    public  bool   UseInTransparentPass(View arg) { return false; }
    public  bool   UsesHandles()                 { return false; }

    public void RenderScene(View view, DisplayStyle displayStyle)
    {
        // Если отрисовка отменена, выходим без отрисовки элементов
        if (!IsRendering)
        {
            return;
        }

        // Any exception inside this block is caught and dropped. A failing frame then simply stops
        // drawing and does not reach Revit.
        try
        {
            // A view missing from viewInfos, or one whose UIView is no longer valid, draws nothing
            // this frame.
            var uiview = ViewInfoCollector.viewInfos.FirstOrDefault(v => v.ViewId == view.Id)?.UIView;
            if (uiview?.IsValidObject != true)
            {
                return;
            }

            // The storages are rebuilt on each call, so meshes and counts never carry over from
            // the previous frame.
            _renderingPassBufferStorage = new RenderingPassBufferStorage(displayStyle);
            _renderingPassBufferStorageTransparent = new RenderingPassBufferStorage(displayStyle);
            _renderingPassBufferStorageTransparent2 = new RenderingPassBufferStorage(displayStyle);

            var zoomCorners = uiview.GetZoomCorners();
            var rectWidth = zoomCorners.First().DistanceTo(zoomCorners.Last());


            // Geometry for the current zoom rectangle is narrowed to Solid, mapped through
            // FeatureSolid and kept only where ShouldDrawSolid agrees.
            var solids = GetSolidsInRectAsync(zoomCorners, uiview.GetWindowRectangle())
                .OfType<Solid>()
                .Select(FeatureSolid)
                .Where(ShouldDrawSolid);

            foreach (var solid in solids)
            {
                foreach (Face face in solid.Faces)
                {
                    // Faces whose triangulation is null are skipped. Each mesh is tagged with
                    // BasisZ and the border colour, and its vertex and triangle counts are added
                    // to the totals that size the buffers.
                    var mesh = face.Triangulate();
                    if (mesh is null) continue;
                    var meshInfo = new MeshInfo(mesh, XYZ.BasisZ, _borderLineColor);
                    _renderingPassBufferStorage.Meshes.Add(meshInfo);
                    _renderingPassBufferStorage.VertexBufferCount += mesh.Vertices.Count;
                    _renderingPassBufferStorage.PrimitiveCount    += mesh.NumTriangles;
                }
            }

            // ProcessFaces receives the storage only when at least one triangle was collected.
            // PrimitiveCount is tested again before the flush.
            if (_renderingPassBufferStorage.PrimitiveCount > 0)
            {
                DrawingServerProcessing.ProcessFaces(_renderingPassBufferStorage);
            }
            if (_renderingPassBufferStorage.PrimitiveCount > 0)
            {
                // Draws the collected buffers as a single triangle list, starting at vertex 0.
                DrawContext.FlushBuffer(_renderingPassBufferStorage.VertexBuffer, _renderingPassBufferStorage.VertexBufferCount,
                    _renderingPassBufferStorage.IndexBuffer, _renderingPassBufferStorage.IndexBufferCount,
                    _renderingPassBufferStorage.VertexFormat, _renderingPassBufferStorage.EffectInstance,
                    Autodesk.Revit.DB.DirectContext3D.PrimitiveType.TriangleList, 0, _renderingPassBufferStorage.PrimitiveCount);
            }
        }
        catch
        {
        }
    }


    /// <summary>
    /// Gives the end direction by tessellating the curve. At the start it takes the second point
    /// minus the first; at the end, the last point minus the one before it. The result is passed
    /// through Flat and normalized, and the indexing needs at least two tessellated points.
    /// </summary>
    private XYZ CurveDirection(Curve curve, bool isBeginning)
    {
        var points = curve.Tessellate();
        var direct = isBeginning ? points[1].Flat() - points[0] : points[^1] - points[^2];
        var flatNormalizedDirect = direct.Flat().Normalize();
        return flatNormalizedDirect;
    }

    /// <summary>
    /// Builds a closed seven-point arrow outline pointing from point1 to the tip point2 and returns
    /// it as one tessellated face. When the points are too close, it returns an empty list.
    /// </summary>
    private List<GeometryObject> GetArrow(XYZ point1, XYZ point2, double newLength)
    {
        point1 = point1.Flat();
        point2 = point2.Flat();

        // Проверка на минимальное расстояние между точками
        if (point1.DistanceTo(point2) <= GeometrySettings.ShortCurveTolerance)
        {
            return [];
        }

        var line = Line.CreateBound(point1, point2);
        var halfLength = line.Length / 2;

        // Проверка длины линии
        if (halfLength < GeometrySettings.ShortCurveTolerance)
        {
            halfLength = halfLength = GeometrySettings.ShortCurveTolerance;
        }

        // Создание линий для наклонных частей стрелки
        var line1 = line.CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisZ, -_angleAdjustment, point2)) as Line;
        var line2 = line.CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisZ, _angleAdjustment, point2)) as Line;

        // Example: point1 (0,0), point2 (10,0) gives halfLength 5. The -30° copy runs along
        // (0.866,-0.5), so p1 = (10,0) - 5·(0.866,-0.5) = (5.67,2.5), and p2 mirrors it at
        // (5.67,-2.5).
        var p1 = line1!.GetEndPoint(1) + line1.Direction.Negate() * halfLength;
        var p2 = line2!.GetEndPoint(1) + line2.Direction.Negate() * halfLength;

        // Проверка длины прямой линии
        var flatLineLength = line.Length * 0.1;
        // The shaft width is a tenth of the length, but at least twice ShortCurveTolerance; the
        // 10-unit example gives a width of 1.
        if (flatLineLength < GeometrySettings.ShortCurveTolerance * 2)
        {
            flatLineLength = GeometrySettings.ShortCurveTolerance * 2;
        }

        // Создание смещённых линий для формирования ребра стрелки
        var normal = XYZ.BasisZ.CrossProduct(line.Direction);
        // Z crossed with the shaft direction gives (0,1,0) in the example, so the two shaft edges
        // are the line moved 0.5 to each side.
        var lineToP1Direction = line.CreateTransformed(Transform.CreateTranslation(normal * flatLineLength / 2)) as Line;
        var lineToP2Direction = line.CreateTransformed(Transform.CreateTranslation(normal.Negate() * flatLineLength / 2)) as Line;

        // Projecting each barb point onto its edge gives where the head meets the shaft:
        // (5.67,0.5) and (5.67,-0.5) in the example.
        var lastPoint = lineToP1Direction!.Project(p1).XYZPoint;
        var firstPoint = lineToP2Direction!.Project(p2).XYZPoint;

        // Список точек для формирования контура стрелки
        var pointsForNewContour = new List<XYZ>
        {
            lineToP2Direction.GetEndPoint(0),
            lineToP1Direction.GetEndPoint(0),
            lastPoint,
            p1,
            point2,
            p2,
            firstPoint
        };

        // In the example the outline runs (0,-0.5), (0,0.5), (5.67,0.5), (5.67,2.5), (10,0),
        // (5.67,-2.5), (5.67,-0.5), and each point is then passed through Flat with newLength.
        pointsForNewContour = pointsForNewContour.Select(p => p.Flat(newLength)).ToList();

        // Проверка на повторяющиеся или слишком близкие точки
        for (var i = 0; i < pointsForNewContour.Count; i++)
        {
            // Each vertex is compared with the next, and the last wraps back to the first. Any
            // edge of the closed outline shorter than ShortCurveTolerance makes the result empty
            // instead of a degenerate face.
            var vertexTo = i.Equals(pointsForNewContour.Count - 1)
                ? 0
                : i + 1;

            if (pointsForNewContour[i].DistanceTo(pointsForNewContour[vertexTo]) < GeometrySettings.ShortCurveTolerance)
            {
                return [];
            }
        }

        // Создание физической модели стрелки
        var result = new List<GeometryObject>();
        // A null face from CreateTessellatedFace leaves the result empty.
        var objToResult = GeometryHelpers2.CreateTessellatedFace(pointsForNewContour, null);
        if (objToResult != null)
        {
            result.Add(objToResult);
        }

        return result;
    }
}

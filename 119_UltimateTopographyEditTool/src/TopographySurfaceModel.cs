/*
 * Wraps one Revit topography surface so the tool can create it, edit its points and read its
 * geometry and nearby pads. Create builds the surface inside a transaction and stores it in
 * _topographySurface, which every other member reads. Point edits open a TopographyEditScope on
 * the surface id, make the change in an inner Transaction, and commit the scope only after that
 * transaction has committed. Queries for points, mesh, borders and boxes first call
 * HasValidSurface and return empty results when it fails. Border loops come from the injected
 * borders analyser, while GetBorder builds edges from the mesh triangles.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UltimateTopographyEditTool.Configs;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Common.ExtensionsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Информация о топоповерхности в Revit
/// </summary>
internal sealed partial class TopographySurfaceModel : ITopographyElement
{
    /// <summary>
    /// Set by Create and reset to null when creation fails. The edit methods read its Id in
    /// scope.Start before any null check, so they need a created surface.
    /// </summary>
    TopographySurface _topographySurface;
    readonly Document _doc;
    /// <summary>
    /// MovePoints2 and AddPoints cast this to TransactionSetter, so the instance must be one or
    /// those calls throw InvalidCastException.
    /// </summary>
    private readonly FailureProcessorBase _transactionGroupHolder;
    /// <summary>
    /// Анализатор границ
    /// </summary>
    readonly ITopoBordersAnalyser _bordersAnalyser;
    private readonly IElementLinker _elementLinker;
    private readonly IPointPathBuilder _pointPathBuilder;

    /// <summary>
    /// Always reports TopographySurface; assigned values are discarded.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.TopoElemType Type
    {
        get => UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface;
        set { }
    }

    ElementId _id;
    /// <summary>
    /// Возвращает или задаёт Id
    /// </summary>
    public ElementId Id
    {
        get => _id;
        private set => _id = value;
    }

    /// <summary>
    /// Получить точки
    /// </summary>
    /// <returns>список точек</returns>
    public IList<XYZ> GetPoints()
    {
        // Returns an empty list rather than null when there is no usable surface, so callers can
        // enumerate the result directly.
        if (HasValidSurface() == false)
            return new List<XYZ>();
        return _topographySurface.GetPoints();
    }

    public Document Document => _doc;


    public bool IsSplitting() => false;

    private ElementId ElementToElementIdSafe(Element element) => element?.Id ?? ElementId.InvalidElementId;

    /// <summary>
    /// Concat does not remove duplicates. A pad that is hosted on the surface and also overlaps it
    /// in the active view appears in both pad lists.
    /// </summary>
    public IList<ElementId> GetEditableElementsIds()
    {
        var hostedPadsIds = GetHostedPadsIds(_topographySurface);
        var onTopHostedPadsIds = GetOnTopHostedPadsIds(_topographySurface);
        var onTopBuildingPadsIds = GetOnTopBuildingPadsIds(_topographySurface);

        return hostedPadsIds.Concat(onTopHostedPadsIds).Concat(onTopBuildingPadsIds).ToList();
    }

    private IList<ElementId> GetHostedPadsIds(TopographySurface topo)
        => topo?.GetHostedSubRegionIds() ?? new List<ElementId>();

    private IList<ElementId> GetOnTopHostedPadsIds(TopographySurface topo)
    {
        if (topo == null) return new List<ElementId>();
        // Scans every BuildingPad in the document and keeps those whose HostId equals the surface
        // id.
        var a = (new FilteredElementCollector(topo.Document)).OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
            .Where(x => x.HostId.Equals(topo.Id))
            .Select(x => x.Id).ToList();

        return a;
    }

    private IList<ElementId> GetOnTopBuildingPadsIds(TopographySurface topo)
    {
        if (topo == null) return new List<ElementId>();
        // Boxes are taken in the document's ActiveView. A pad, or a surface, with no box in that
        // view yields no match; otherwise overlap is decided by the IsIntersectsWith extension.
        var a = (new FilteredElementCollector(topo.Document)).OfClass(typeof(BuildingPad)).Cast<BuildingPad>()
            .Where(x => x.get_BoundingBox(x.Document.ActiveView) != null
            && topo.get_BoundingBox(topo.Document.ActiveView) != null
            && x.get_BoundingBox(x.Document.ActiveView).IsIntersectsWith(topo.get_BoundingBox(topo.Document.ActiveView)))
            .Select(x => x.Id).ToList();

        return a;
    }

    public void SetPointElevations(IList<IProfilePoint> points, IList<double> newValues)
    {
        // Both lists are read by the same index, so newValues needs at least points.Count entries
        // or indexing throws. For example, points [p0, p1] with values [10, 12] set p0 to 10 and
        // p1 to 12, all in one transaction.
        using (var scope = new TopographyEditScope(_doc, StringResolver.Lookup2(-1193620655)))
        {
            scope.Start(_topographySurface.Id);

            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StringResolver.Lookup2(-1193620688));

                for (int i = 0; i < points.Count; i++)
                {
                    IProfilePoint point = points[i];
                    _topographySurface?.ChangePointElevation(point.GetRevitPoint(), newValues[i]);

                }
                transaction.Commit();
            }
            // Revit applies topography point edits through the edit scope, so the scope is
            // committed only after the inner transaction has succeeded.
            scope.Commit(new EmptyFailurePreprocessor());
        }

    }
    public void MovePoints2(IList<IProfilePoint> points, XYZ direction)
    {
        using (var scope = new TopographyEditScope(_doc, StringResolver.Lookup2(-1193620655)))
        {
            scope.Start(_topographySurface.Id);

            using (Transaction transaction = new Transaction(_doc))
            {
                ((TransactionSetter)_transactionGroupHolder).Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620688));
                // Every point moves by the same direction vector.
                _topographySurface?.MovePoints(points.Select(re => re.GetRevitPoint()).ToList(), direction);
                transaction.Commit();
            }
            scope.Commit(new EmptyFailurePreprocessor());
        }
    }

    public void Create(IList<IProfilePoint> borderPoints)
    {

        using (Transaction transaction = new Transaction(_doc))
        {
            transaction.Start(StringResolver.Lookup2(-1193620717));
            try
            {
                // Creation, id assignment, settings initialisation and linking all run in one
                // transaction. An exception from any of these steps rolls everything back, and the
                // catch swallows it. Callers therefore detect failure through HasValidSurface,
                // which becomes false because the field is null.
                _topographySurface = TopographySurface.Create(_doc, borderPoints.Select(re => re.GetRevitPoint()).ToList());
                Id = _topographySurface.Id;
                ServiceContainer.GetDimensionEntryPoint().SetIniTopoSettings(_topographySurface.Id);
                _elementLinker.Link(this);
                transaction.Commit();
            }
            catch
            {
                _topographySurface = null;
                transaction.RollBack();
            }
        }
    }

    /// <summary>
    /// Метод проверки корректности редактируемой поверхности
    /// </summary>
    /// <returns>true если корректна, false если нет</returns>
    public bool HasValidSurface()
    {
        // IsValidObject turns false once Revit deletes or undoes the element, so a stale reference
        // counts as invalid even though it is not null.
        return _topographySurface != null && _topographySurface.IsValidObject && _topographySurface.Id.Equals(ElementId.InvalidElementId) == false;
    }

    public void AddPoints(IList<XYZ> points)
    {
        using (var scope = new TopographyEditScope(_doc, StringResolver.Lookup2(-1193620655)))
        {
            scope.Start(_topographySurface.Id);

            using (Transaction transaction = new Transaction(_doc))
            {
                ((TransactionSetter)_transactionGroupHolder).Set(transaction);
                transaction.Start(StringResolver.Lookup2(-1193620688));
                _topographySurface.AddPoints(points);
                transaction.Commit();
            }
            scope.Commit(new EmptyFailurePreprocessor());
        }
    }

    public bool IsBoundaryPoint2(XYZ point)
    {
        try
        {
            // Returns false both for a missing surface and for any exception, so "not a boundary
            // point" and "check failed" look the same to callers.
            return _topographySurface?.IsBoundaryPoint(point) ?? false;
        }
        catch
        {
            return false;
        }
    }
    public bool Delete(IList<IProfilePoint> points)
        => DeleteRevit(points.Select(re => re.GetRevitPoint()).ToList());

    private bool DeleteRevit(IList<XYZ> points)
    {
        using (var scope = new TopographyEditScope(_doc, StringResolver.Lookup2(-1193620510)))
        {
            scope.Start(_topographySurface.Id);

            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start(StringResolver.Lookup2(-1193620537));
                // On failure the transaction is rolled back, the scope is cancelled and false is
                // returned, so the scope is never committed. True is returned only after both
                // commits.
                try
                {
                    _topographySurface?.DeletePoints(points);
                }
                catch (Exception)
                {
                    transaction.RollBack();
                    scope.Cancel();
                    return false;
                }
                transaction.Commit();
            }
            scope.Commit(new EmptyFailurePreprocessor());
        }
        return true;
    }

    public XYZ FindPoint(XYZ point)
    {

        // First narrows candidates to the surface points inside an outline built around the query
        // point. It then keeps those within the minimal search radius and returns the nearest, or
        // null. For example, candidates at distances 0.02 and 0.005, both inside the radius, give
        // the 0.005 point.
        Outline bb = ServiceContainer.GetBoundingManager().CreateOutline(new List<XYZ> { point });
        var list = _topographySurface?.FindPoints(bb) ?? new List<XYZ>();
        return list.Where(x => x.IsInSphere(point, Settings3819.MinimalRadiusForElementFinding)).OrderBy(x => x.DistanceTo(point)).FirstOrDefault();
    }


    public IList<Curve> GetBorder()
    {
        // Returns every edge of every triangle in the first mesh, flattened, so interior edges are
        // included. Two triangles sharing an edge give six lines, with the shared edge listed
        // twice.
        if (HasValidSurface() == false) return new List<Curve>();

        IList<Curve> borderList = GetBorderFromGeo();

        var flatBorder = FilterFlatCurve(borderList);

        return flatBorder;
    }

    public IList<IProfilePoint> GetProfilePoints(IList<IProfilePoint> points)
    {
        return new List<IProfilePoint>();
    }

    public double GetPointTolerance()
    {
        return 0.0032808398950131233;
    }

    public IList<CurveLoop> GetCurveLoops()
    {
        if (HasValidSurface() == false) return new List<CurveLoop>();
        // Each border returned by the analyser becomes one CurveLoop built from its curves.
        return (from loop in _bordersAnalyser.GetBorders(_topographySurface)
                select loop.Select(x => (Curve)x).ToList()
                into point
                select new CurveLoop(point))
            .ToList();
    }

    /// <summary>
    /// Получить полигональную сетку
    /// </summary>
    /// <returns>полигональная сетка</returns>
    public IList<Mesh> GetMesh()
    {
        if (HasValidSurface() == false) return new List<Mesh>();
        // Reads the geometry with default Options and keeps only the Mesh objects.
        return _topographySurface.get_Geometry(new Options()).GetTransformed(Transform.Identity).Where(x => x is Mesh).Cast<Mesh>().ToList();
    }

    public IList<IList<Curve>> GetBorders()
    {
        if (HasValidSurface() == false) return new List<IList<Curve>>();
        // Gives the same analyser borders as GetCurveLoops, but as plain curve lists without
        // wrapping them in loops.
        return (from loop in _bordersAnalyser.GetBorders(_topographySurface)
                select loop.Select(x => x).ToList<Curve>()).ToList<IList<Curve>>();
    }

    public ElementId GetSystemFamilyType()
    {
        // The id is built from the topography category itself, not from an element type.
        return new ElementId(BuiltInCategory.OST_Topography);
    }

    public void OnSurfaceChanged(ElementId e)
    {
    }

    public IList<Face> GetFaces()
    {
        return CollectFaces();
    }

    public IList<Curve> GetBoundAll()
    {
        return new List<Curve>();
    }

    public SlabShapeEditor GetShapeEditor()
    {
        return null;
    }

    public IList<BoundingBoxXYZ> GetViewBoundingBoxes(View view)
    {
        if (!HasValidSurface()) return new List<BoundingBoxXYZ>();
        // The surface is looked up through the third-party element information, not taken from
        // _topographySurface. If that lookup yields no TopographySurface, topo is null and
        // get_BoundingBox throws.
        var topo = _doc.GetElement(ServiceContainer.GetThirdPartyElementInformation().GetElementId()) as TopographySurface;
        var box = topo.get_BoundingBox(view);

        var entity = GetHostedPadsBboxs(topo, view);
        var onTopEntity = GetOnTopHostedPadsBboxs(topo, view);
        var list = new List<BoundingBoxXYZ> { box }.Concat(entity).Concat(onTopEntity);
        // Drops null boxes and boxes with no extent in X or Y. For example, Min(0,0,0) with
        // Max(5,0,3) is removed because Max.Y equals Min.Y.
        var listRes = list.Where(x => x != null && x.Max.X > x.Min.X && x.Max.Y > x.Min.Y).ToList();
        return listRes;
    }

    public void FillHolesAndTransformAreaIfTopographyPlane(IList<Line> lines)
    {
    }
    public void Refresh()
    {

    }

    public IList<Line> GetLines()
    {
        return new List<Line>();
    }

    public IList<CreaseLine> GetRawLines()
    {
        return new List<CreaseLine>();
    }

    public void Evaluate(IList<Line> lines)
    {
    }

    public int CountPointsOnPlane()
    {
        if (!HasValidSurface()) return 0;
        // Counts only the interior points, which excludes boundary points, and gives 0 when there
        // is no valid surface.
        return _topographySurface.GetInteriorPoints().Count;
    }

    public void SetElevationOffset(double elevationForReplace)
    {
        if (HasValidSurface() == false) return;

        FulfillPointsWithElevation(elevationForReplace);
    }

    #region EventHanlding
    /// <summary>
    /// Handlers combine as a multicast delegate. Removing a handler that was never added leaves the
    /// delegate unchanged.
    /// </summary>
    private Action<BufferType, IList<VisualisationData>> _requipUpdateVisualisers;

    public void SubscribeBuffers(Action<BufferType, IList<VisualisationData>> handler)
    {
        _requipUpdateVisualisers += handler;
    }
    public void UnsubscribeBuffers(Action<BufferType, IList<VisualisationData>> handler)
    {
        _requipUpdateVisualisers -= handler;
    }
    #endregion EventHanlding

    /// <summary>
    /// Deletes through the given document rather than _doc. After deletion the stored element
    /// becomes invalid, so HasValidSurface then returns false.
    /// </summary>
    public void DeleteSurface(Document doc)
    {
        if (HasValidSurface() == false)
            return;
        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start(StringResolver.Lookup2(-1193620569));
            doc.Delete(_topographySurface.Id);
            transaction.Commit();
        }
    }

    private void FulfillPointsWithElevation(double elevation)
    {
        var newPoints = GetPointsAtElevation(elevation);
        // The path builder receives the points at the target elevation and the current surface
        // points, with tolerance 1e-05. The points it returns are then deleted from the surface.
        var pointsToDelete = _pointPathBuilder.BuildPath(newPoints, GetPoints(), false, 1e-05);
        DeleteRevit(pointsToDelete);
    }

    private IList<BoundingBoxXYZ> GetOnTopHostedPadsBboxs(TopographySurface topo, View view)
    {
        // Selects the pads hosted on the surface. padElements re-reads the same pads by id, so the
        // concatenation yields each pad's box twice; null boxes are filtered by
        // GetViewBoundingBoxes.
        var pads = new FilteredElementCollector(_doc)
            .OfClass(typeof(BuildingPad))
            .Cast<BuildingPad>()
            .Where(x => x.HostId.Equals(topo.Id))
            .ToList();
        var padElements = pads
            .Select(x => x.Id)
            .Select(_doc.GetElement)
            .ToList();
        return pads.Cast<Element>()
            .Concat(padElements)
            .Select(x => x.get_BoundingBox(view))
            .ToList();
    }

    /// <summary>
    /// Resolves each hosted sub-region id to its element and takes its box in the given view.
    /// </summary>
    private IList<BoundingBoxXYZ> GetHostedPadsBboxs(TopographySurface topo, View view)
                => topo.GetHostedSubRegionIds()
                .Select(re => _doc.GetElement(re))
                .Select(re => re.get_BoundingBox(view))
                .ToList();


    /// <summary>
    /// Curves that GeomUtils.FlatCurve turns into null are dropped.
    /// </summary>
    private IList<Curve> FilterFlatCurve(IList<Curve> border) =>
        border.Select(UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve).Where(x => x != null).ToList();

    private IList<Curve> GetBorderFromGeo()
    {
        // GetFirstMesh returns null when the geometry holds no mesh, and NumTriangles would then
        // throw. A valid surface does not by itself guarantee a mesh.
        var mesh = GetFirstMesh();
        var res =
        Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).SelectMany(GetTriangleEdges).ToList();
        return res;
    }

    private Mesh GetFirstMesh()
    {
        return _topographySurface.get_Geometry(new Options()).GetTransformed(Transform.Identity)
            .FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private IEnumerable<Curve> GetTriangleEdges(MeshTriangle triangle)
    {
        // Vertices 0, 1 and 2 are paired as (0,1), (1,2) and (2,0), with the last index wrapping
        // to 0. Line.CreateBound throws for points too close together, so degenerate edges become
        // null and are filtered out. A triangle with two coincident vertices therefore yields
        // fewer than three lines.
        var p = Enumerable.Range(0, 3).Select(x => triangle.get_Vertex(x)).ToList();
        return p.Select((x, i) =>
            {
                try
                {
                    return Line.CreateBound(x, p[i == p.Count - 1 ? 0 : i + 1]);
                }
                catch
                {
                    return null;
                }
            })
            .Where(x => x != null).ToList();
    }
}

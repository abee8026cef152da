/*
 * Exposes an in-memory constrained Delaunay triangulation through the ITopoElement interface, so
 * topography editing can run on it as it would on a Revit element. Each editing method converts
 * Revit XYZ points or ITopoPoint wrappers to Point3d and passes them to the triangulation. It then
 * calls UpdateTriangulationAndVisualisation, which rebuilds geometry data and, when the
 * visualisation flag is set, pushes the triangulation to the visualisation manager and updates all
 * open views. Both constructors run Init first, which resolves services from the IoC container and
 * creates an empty triangulation. Query methods read straight from the triangulation, while
 * several interface members return empty lists, null or InvalidElementId. After crease insertion,
 * an optional sync reconciles the collector's topo points with the triangulation's points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MeshProcessing.CGAL;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using Document = Autodesk.Revit.DB.Document;
using View = Autodesk.Revit.DB.View;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;

internal class TriangulationTopoElement : ITopoElement
{
    private Document _doc;

    /// <summary>
    /// The only geometry store; assigned in Init and, for copies, by the initializer in Copy.
    /// </summary>
    private ConstrainedDelaunayTriangulation _triangulation;
    private UIDocument _uiDoc;
    /// <summary>
    /// When true, every UpdateTriangulationAndVisualisation also pushes data to the visualisation
    /// manager and updates all open views.
    /// </summary>
    private bool _forVisualisation;
    private TopoElemType _topoType;
    private IVisualisationManager _visualisationManager;
    private ITopoPointsCollector _topoPointsCollector;
    private ITopoPointsDeleter _topoPointsDeleter;
    private ITopoPointsFactory _topoPointsFactory;
    /// <summary>
    /// Read only by InsertLinesAsCreases to decide whether to resync topo points through
    /// UpdatePoints.
    /// </summary>
    private bool _updatePointsInGeneral;


    public bool UpdatePointsInGeneral
    {
        get => _updatePointsInGeneral;
        set => _updatePointsInGeneral = value;
    }

    public TopoElemType Type
    {
        get => _topoType;
        set => _topoType = value;
    }

    public event Action<IList<XYZ>> VerticesChanged;

    /// <summary>
    /// Pushes the current triangulation without rebuilding geometry data or refreshing views; does
    /// nothing unless the visualisation flag is set.
    /// </summary>
    public void UpdateVisualisationData()
    {
        if (!_forVisualisation)
            return;

        _visualisationManager.SetVisualisationData(_triangulation);
    }

    /// <summary>
    /// The document argument is ignored; only the triangulation is cleared.
    /// </summary>
    public void DeleteElem(Document document) => _triangulation.Reset();

    /// <summary>
    /// The flag is set first so that the final update also pushes data and updates open views.
    /// </summary>
    public void SetIsForVisualisation()
    {
        _forVisualisation = true;
        PrepareForVisualisation(_uiDoc);
        UpdateTriangulationAndVisualisation();
    }

    public ElementId Id => ElementId.InvalidElementId;

    /// <summary>
    /// Init must run before AddPointsMain, because adding points uses the triangulation and
    /// visualisation manager created there.
    /// </summary>
    public TriangulationTopoElement(UIDocument uiDoc, IList<XYZ> points, bool forVisualisation, bool updatePoints, TopoElemType topoType)
    {
        Init(uiDoc, forVisualisation, topoType, updatePoints);
        AddPointsMain(points);
    }

    /// <summary>
    /// Used only by Copy; it starts with an empty triangulation and visualisation off, and Copy's
    /// initializer then overwrites both.
    /// </summary>
    private TriangulationTopoElement(UIDocument uiDoc, TopoElemType topoType)
    {
        Init(uiDoc, false, topoType, false);
    }


    /// <summary>
    /// The copy's UpdatePointsInGeneral stays false whatever this instance holds, and
    /// PrepareForVisualisation is not run for the copy even when the flag is copied as true.
    /// </summary>
    public ITopoElement Copy()
    {
        return new TriangulationTopoElement(_uiDoc, _topoType)
        {
            _triangulation = _triangulation.Copy(),
            _forVisualisation = _forVisualisation
        };
    }


    private void Init(UIDocument uiDoc, bool forVisualisation, TopoElemType topoType, bool updatePoints)
    {
        _uiDoc = uiDoc;
        _doc = uiDoc.Document;
        _forVisualisation = forVisualisation;
        _topoType = topoType;
        _visualisationManager = IoCContainer.ResolveMain<IVisualisationManager>();
        _topoPointsFactory = IoCContainer.ResolveMain<ITopoPointsFactory>();
        _topoPointsDeleter = IoCContainer.ResolveMain<ITopoPointsDeleter>();
        _topoPointsCollector = IoCContainer.ResolveMain<ITopoPointsCollector>();
        // Starts empty; points arrive later through AddPointsMain or the other add methods.
        _triangulation = new ConstrainedDelaunayTriangulation(new List<CGALDotNetGeometry.Numerics.Point3d>());
        UpdatePointsInGeneral = updatePoints;
        // Only pushes the current, still empty triangulation and refreshes the active view;
        // geometry data is not rebuilt here.
        if (forVisualisation)
        {
            PrepareForVisualisation(uiDoc);
        }
    }

    public void PrepareForVisualisation(UIDocument uiDoc)
    {
        _visualisationManager.SetVisualisationData(_triangulation);
        uiDoc.RefreshActiveView();
    }

    public IList<XYZ> GetPoints()
    {
        return _triangulation.GetVertices();
    }

    public IList<ElementId> GetDependentIds()
    {
        return new List<ElementId>();
    }

    public Document Document => _doc;

    public bool AllowCreases => true;

    /// <summary>
    /// Points are identified by converting each XYZPoint to Point3d; the elevations list is passed
    /// alongside unchanged.
    /// </summary>
    public void ChangePointsElevation(IList<ITopoPoint> points, IList<double> elevations)
    {
        _triangulation.ChangePointsElevation(points.Select(s => s.XYZPoint.ToPoint3d()).ToList(), elevations);
        UpdateTriangulationAndVisualisation();
    }

    /// <summary>
    /// Every mutating method funnels through here, and geometry data is rebuilt before the
    /// visualisation manager reads it.
    /// </summary>
    public void UpdateTriangulationAndVisualisation()
    {
        _triangulation.UpdateGeometryData();

        if (_forVisualisation)
        {
            _visualisationManager.SetVisualisationData(_triangulation);
            _uiDoc.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Reconciles in two passes using exact Point3d equality in hash sets. For example, if the
    /// collector holds A and B and the triangulation has B and C, then A is removed from the
    /// collector and deleted from the document, C is created through the factory and added, and B
    /// is left untouched.
    /// </summary>
    private void UpdatePoints()
    {
        var points = _topoPointsCollector.GetAllPoints();
        var points3D = _triangulation.GetPoints3D().ToHashSet();
        var pointsToDelete = points.Where(x => !points3D.Contains(x.XYZPoint.ToPoint3d())).ToList();
        // The collector drops the points before they are deleted from the document.
        _topoPointsCollector.Remove(pointsToDelete);
        _topoPointsDeleter.Delete(_doc, pointsToDelete);
        var hashSet = points.Select(s => s.XYZPoint.ToPoint3d()).ToHashSet();

        var notExistingPoints = points3D.Where(x => !hashSet.Contains(x)).ToList();
        // The third argument is passed as true for every newly created topo point.
        var pointsToAdd = notExistingPoints.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s.ToXYZ(), true)).ToList();
        _topoPointsCollector.Add(pointsToAdd);
    }

    public void MovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        _triangulation.MovePoints(points.Select(s => s.XYZPoint.ToPoint3d()).ToList(), vector.ToVector3d());
        UpdateTriangulationAndVisualisation();
    }

    public void TryToCreateNewElem(IList<ITopoPoint> pointsToAdd)
    {
        _triangulation.AddPoints(pointsToAdd.Select(s => s.XYZPoint.ToPoint3d()).ToList());
        UpdateTriangulationAndVisualisation();
    }

    public bool IsElemValid()
    {
        return _triangulation.IsElemValid();
    }

    public void AddPointsMain(IList<XYZ> xyzes)
    {
        _triangulation.AddPoints(xyzes.Select(s => s.ToPoint3d()).ToList());
        UpdateTriangulationAndVisualisation();
    }

    public bool IsBoundaryPoint(XYZ point)
    {
        return _triangulation.IsBorderPoint(point);
    }

    /// <summary>
    /// Always returns true, whether or not the given points were present.
    /// </summary>
    public bool DeleteTopoPointsMain(IList<ITopoPoint> topoPoints)
    {
        _triangulation.RemovePoints(topoPoints.Select(s => s.XYZPoint.ToPoint3d()).ToList());
        UpdateTriangulationAndVisualisation();
        return true;
    }

    public XYZ GetClosestPoint(XYZ testPoint)
    {
        return _triangulation.GetClosestPoint(testPoint);
    }

    public IList<Curve> GetFlatCurves()
    {
        return _triangulation.GetFlatCurves();
    }

    public IList<ITopoPoint> GetCornerOrEdgePoints(IList<ITopoPoint> topoPoints)
    {
        return new List<ITopoPoint>();
    }

    /// <summary>
    /// A fixed value that does not depend on the triangulation.
    /// </summary>
    public double GetMinDistanceBetweenPoints()
    {
        return 0.5;
    }

    public void DeletePointsWithoutSketchModifying(IList<XYZ> pointsToDelete)
    {
        _triangulation.RemovePoints(pointsToDelete.Select(s => s.ToPoint3d()).ToList());
        UpdateTriangulationAndVisualisation();
    }

    /// <summary>
    /// Returns only the points the triangulation reports as inserted, converted back to XYZ.
    /// </summary>
    public IList<XYZ> TryToAddPointsInsideMain(IList<XYZ> points)
    {
        var insertedPoints = _triangulation.AddPoints(points.Select(s => s.ToPoint3d()).ToList());
        UpdateTriangulationAndVisualisation();
        return insertedPoints.Select(s => s.ToXYZ()).ToList();
    }

    public IList<Mesh> GetTopMeshes()
    {
        var mesh = _triangulation.GetMesh();
        // Filtering null means a missing mesh yields an empty list rather than a list holding
        // null.
        return new List<Mesh>{mesh}.Where(x => x != null).ToList();
    }

    public IList<IList<Curve>> GetCurveBorders()
    {
        // The border segments are grouped and ordered by GeomUtils.OrderCurves2; each inner list
        // is one group.
        return GeomUtils.OrderCurves2(_triangulation.GetLineBorders().Cast<Curve>().ToList()).ToList();
    }

    public ElementId GetCategoryId()
    {
        return ElementId.InvalidElementId;
    }

    public IList<XYZ> GetCornerPoints(IList<XYZ> missedPoints)
    {
        return new List<XYZ>();
    }

    public void ModifySketch(IList<Curve> referenceGeometrySketchCurves)
    {
    }

    /// <summary>
    /// Any type other than Isogyps uses InvalidElementId for both the colour and the isogyps
    /// lookup. The isogyps data is set after the update has run.
    /// </summary>
    public void SetTypeId(ElementId newTypeId)
    {
        var typeId = Type == TopoElemType.Isogyps ? newTypeId : ElementId.InvalidElementId;
        _visualisationManager.SetColorForTriangulation(typeId);
        UpdateTriangulationAndVisualisation();

        var manager = IoCContainer.ResolveMain<IIsogypsManager>();
        IList<IsogypsData> isogypsParams = manager.GetIsogypsData(typeId);

        _visualisationManager.SetIsogypsData(_triangulation, isogypsParams);
    }


    public IList<Face> GetCopyOfTopFaces()
    {
        // When the triangulation reports itself invalid, an empty list is returned and the faces
        // definer is not called.
        return IsElemValid()
            ? IoCContainer.ResolveMain<ITopographyTopFacesDefiner>().Get(_triangulation.GetMesh())
            : new List<Face>();
    }

    public IList<Curve> GetCurveEdges() => _triangulation.GetEdges().Cast<Curve>().ToList();
    


    public SlabShapeEditor InitPointsTree() => null;
    
    /// <summary>
    /// The view argument is ignored. With no vertices, a fixed box from -10000 to 10000 on each
    /// axis is returned. Otherwise, the vertex extents are padded by 10000 on each side; for
    /// example, X values from 5 to 20 give Min.X -9995 and Max.X 10020.
    /// </summary>
    public IList<BoundingBoxXYZ> GetCommonBoundingBoxes(View view)
    {
        var vertices = _triangulation.GetVertices();
        if (!vertices.Any())
        {
            return new List<BoundingBoxXYZ>
            {
                new()
                {
                    Min = new XYZ(-10000, -10000, -10000),
                    Max = new XYZ(10000, 10000, 10000)
                }
            };
        }

        var minX = vertices.Min(v => v.X) - 10000;
        var minY = vertices.Min(v => v.Y) - 10000;
        var minZ = vertices.Min(v => v.Z) - 10000;
        var maxX = vertices.Max(v => v.X) + 10000;
        var maxY = vertices.Max(v => v.Y) + 10000;
        var maxZ = vertices.Max(v => v.Z) + 10000;

        return new List<BoundingBoxXYZ>
        {
            new()
            {
                Min = new XYZ(minX, minY, minZ), 
                Max = new XYZ(maxX, maxY, maxZ)
            }
        };
    }

    /// <summary>
    /// The sync runs after the update, so UpdatePoints reads the triangulation's points after the
    /// creases are inserted.
    /// </summary>
    public void InsertLinesAsCreases(IList<Line> lines)
    {
        _triangulation.InsertSplitLines(lines);
        UpdateTriangulationAndVisualisation();
        if (UpdatePointsInGeneral)
            UpdatePoints();
    }

    public IList<Line> GetCreasesAsLines()
    {
        return _triangulation.GetCreasesAsLines();
    }

    /// <summary>
    /// The second item of each tuple is cast to int and used as the crease index.
    /// </summary>
    public IList<EnvCrease> GetCreases() => _triangulation.GetSplitLinesWithIndex()
        .Select(s => new EnvCrease(_doc, s.Item1, (int)s.Item2)).ToList();

    public void DeleteCreases(IList<Line> creases)
    {
        _triangulation.RemoveCreases(creases);
        UpdateTriangulationAndVisualisation();
    }

    public int GetInteriorPointsCount()
    {
        return _triangulation.GetInteriorPointsCount();
    }

    /// <summary>
    /// The percentage is passed through unchanged, and the triangulation and visualisation update
    /// follows.
    /// </summary>
    public void Simplify(double percentageValue)
    {
        _triangulation.Simplify(percentageValue);
        UpdateTriangulationAndVisualisation();
    }

    public Mesh GetTriangleMeshUnder(XYZ origin, XYZ direction)
    {
        // Only the first item of the ray intersection result is returned.
        return _triangulation.IntersectWithRay(origin.ToPoint3d(), direction.ToVector3d()).Item1;
    }
}

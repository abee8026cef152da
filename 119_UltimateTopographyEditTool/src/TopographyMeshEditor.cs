/*
 * Edits a topography surface that lives in a CGAL constrained Delaunay triangulation instead of a
 * Revit element, so its ids are InvalidElementId and GetIds is empty. Incoming XYZ and profile
 * points are converted to Point3d and handed to the triangulation. Most edits then call
 * RefreshGeometry, which rebuilds the triangulation's geometry data and, once view updates are on,
 * refreshes all open views. Inserting split lines can also sync points with a segment manager when
 * the sync flag is set. Several interface members return fixed or empty values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CGALDotNetGeometry.Numerics;
using Converters;
using MeshProcessing.CGAL;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Tools;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyMeshEditor : ITopographyElement
{
    private Document document;

    private ConstrainedDelaunayTriangulation cgal;

    private UIDocument uidocument;

    /// <summary>
    /// While false, RefreshGeometry updates the data without touching open views. EnableViewUpdates
    /// switches it on.
    /// </summary>
    private bool IsAutomaticViewRefreshEnabled;

    private SurfaceKind type;

    private ISegmentManager _pointsExtractor;

    private ICurveWriter _geomUpdateStrategy;

    private IPointFactory _geomHandler;

    /// <summary>
    /// Read and written through GetSyncEnabled and SetSyncEnabled. When true, CreateStas follows
    /// split-line insertion with RegenerateGrid.
    /// </summary>
    private bool _circlesOff;

    public TopographyMeshEditor(UIDocument d, IList<XYZ> v, bool enableRefresh, bool triangulateOnStart, SurfaceKind t)
    {
        CommonInitializer(d, enableRefresh, t, triangulateOnStart);
        AddPoints(v);
    }

    private TopographyMeshEditor(UIDocument d, SurfaceKind mode)
    {
        CommonInitializer(d, false, mode, false);
    }

    public bool GetSyncEnabled()
    {
        return _circlesOff;
    }

    public void SetSyncEnabled(bool value)
    {
        _circlesOff = value;
    }

    public SurfaceKind Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public ElementId Id
    {
        get
        {
            return ElementId.InvalidElementId;
        }
    }

    public Document Document
    {
        get
        {
            return document;
        }
    }

    public void RefreshView(UIDocument d)
    {
        d.RefreshActiveView();
    }

    public IList<XYZ> GetVertices()
    {
        return cgal.GetVertices();
    }

    public IList<ElementId> GetIds()
    {
        return new List<ElementId>();
    }

    public bool SetCoorBasedOnNewHeightOfOverlay()
    {
        return true;
    }

    public void SetPointElevations(IList<IProfilePoint> p, IList<double> elevations)
    {
        cgal.ChangePointsElevation(p.Select((IProfilePoint point) => point.ToPoint3d()).ToList(), elevations);
        RefreshGeometry();
    }

    public void RefreshGeometry()
    {
        cgal.UpdateGeometryData();
        if (IsAutomaticViewRefreshEnabled)
        {
            uidocument.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Syncs the triangulation and the segment manager in both directions, comparing points by
    /// Point3d equality. Extracted points the triangulation lacks are added as segments and written
    /// to the document. Triangulation points the manager lacks are wrapped by the point factory and
    /// passed to ConvertLines. Example: triangulation {A, B, C} and extracted {B, C, D} send D to
    /// AddSegments and WriteProfilePoints, and A to ConvertLines.
    /// </summary>
    private void RegenerateGrid()
    {
        HashSet<Point3d> hashSet = cgal.GetPoints3D().ToHashSet();
        IList<IProfilePoint> source = _pointsExtractor.ExtractPoints();
        IList<IProfilePoint> list = (from p in source
                                     where !hashSet.Contains(p.ToPoint3d())
                                     select p).ToList();
        _pointsExtractor.AddSegments(list);
        _geomUpdateStrategy.WriteProfilePoints(document, list);
        HashSet<Point3d> hashSet2 = source.Select((IProfilePoint p) => p.ToPoint3d()).ToHashSet();
        List<IProfilePoint> geoms = (from tr in hashSet.Where((Point3d p) => !hashSet2.Contains(p)).ToList()
                                     select _geomHandler.CreatePoint(tr)).ToList();
        _pointsExtractor.ConvertLines(geoms);
    }

    public void MovePoints2(IList<IProfilePoint> pointsToChange, XYZ xyz)
    {
        cgal.MovePoints(pointsToChange.Select((IProfilePoint p) => p.ToPoint3d()).ToList(), xyz.ToVector3d());
        RefreshGeometry();
    }

    public void UpdateGrid(IList<IProfilePoint> pointsToUpdate)
    {
        cgal.AddPoints(pointsToUpdate.Select((IProfilePoint p) => p.ToPoint3d()).ToList());
        RefreshGeometry();
    }

    /// <summary>
    /// This overload changes nothing. It only reports whether the triangulation is valid.
    /// </summary>
    public bool UpdateGrid()
    {
        return cgal.IsElemValid();
    }

    public void AddPoints(IList<XYZ> points)
    {
        cgal.AddPoints(points.Select((XYZ p) => p.ToPoint3d()).ToList());
        RefreshGeometry();
    }

    public bool IsBorderPoint(XYZ p)
    {
        return cgal.IsBorderPoint(p);
    }

    public bool RemovePoints(IList<IProfilePoint> pointsToRemove)
    {
        cgal.RemovePoints(pointsToRemove.Select((IProfilePoint p) => p.ToPoint3d()).ToList());
        RefreshGeometry();
        return true;
    }

    public XYZ GetClosestPoint(XYZ p)
    {
        return cgal.GetClosestPoint(p);
    }

    public IList<Curve> GetOverlayShapeAsCurves()
    {
        return cgal.GetFlatCurves();
    }

    public IList<IProfilePoint> GetOverlayShapeAsRevitPoints(IList<IProfilePoint> p)
    {
        return new List<IProfilePoint>();
    }

    public double GetPointRemovalThreshold()
    {
        return 0.0032808398950131233;
    }

    public bool RemovePoints(IList<XYZ> pointsToRemove)
    {
        cgal.RemovePoints(pointsToRemove.Select((XYZ p) => p.ToPoint3d()).ToList());
        RefreshGeometry();
        return true;
    }

    /// <summary>
    /// Unlike AddPoints, this returns the points that the triangulation's AddPoints reports,
    /// converted back to XYZ.
    /// </summary>
    public IList<XYZ> InsertPoints(IList<XYZ> points)
    {
        IList<Point3d> source = cgal.AddPoints(points.Select((XYZ p) => p.ToPoint3d()).ToList());
        RefreshGeometry();
        return source.Select((Point3d p) => p.ToXYZ()).ToList();
    }

    /// <summary>
    /// The single mesh is wrapped in a list and dropped when null, so callers get an empty list
    /// instead of a null entry.
    /// </summary>
    public IList<Mesh> GetMeshesLowerThan()
    {
        Mesh mesh = cgal.GetMesh();
        return new List<Mesh>
        {
            mesh
        }.Where((Mesh m) => m != null).ToList();
    }

    public IList<IList<Curve>> GetOverlayCurvesLowerThan()
    {
        return GeomUtils.OrderCurves2(cgal.GetLineBorders().Cast<Curve>().ToList()).ToList();
    }

    public ElementId GetElementId()
    {
        return ElementId.InvalidElementId;
    }

    public IList<XYZ> Evaluate(IList<XYZ> l)
    {
        return new List<XYZ>();
    }

    public void ImitateTopography(IList<Curve> l)
    {
    }

    public IList<Curve> GetTopoRockLowerThan()
    {
        return cgal.GetEdges().Cast<Curve>().ToList();
    }

    public SlabShapeEditor GetSlabToModify()
    {
        return null;
    }

    /// <summary>
    /// The view argument is not used. The box is the vertex extent padded by 1 on every side: X
    /// values from 0 to 10 give Min.X -1 and Max.X 11.
    /// </summary>
    public IList<BoundingBoxXYZ> GetViewBoundingBoxes(View v)
    {
        IList<XYZ> list = cgal.GetVertices();
        // With no vertices, a 2-unit cube centred on the origin is returned, so callers still
        // receive one box.
        if (!list.Any())
        {
            return new List<BoundingBoxXYZ>
            {
                new BoundingBoxXYZ
                {
                    Min = new XYZ(-1.0, -1.0, -1.0),
                    Max = new XYZ(1.0, 1.0, 1.0)
                }
            };
        }
        double x = list.Min((XYZ p) => p.X) - 1.0;
        double y = list.Min((XYZ p) => p.Y) - 1.0;
        double z = list.Min((XYZ p) => p.Z) - 1.0;
        double x2 = list.Max((XYZ p) => p.X) + 1.0;
        double y2 = list.Max((XYZ p) => p.Y) + 1.0;
        double z2 = list.Max((XYZ p) => p.Z) + 1.0;
        return new List<BoundingBoxXYZ>
        {
            new BoundingBoxXYZ
            {
                Min = new XYZ(x, y, z),
                Max = new XYZ(x2, y2, z2)
            }
        };
    }

    /// <summary>
    /// Lines are inserted and geometry refreshed before the sync, so RegenerateGrid reads the
    /// triangulation with the new lines in it.
    /// </summary>
    public void CreateStas(IList<Line> lines)
    {
        cgal.InsertSplitLines(lines);
        RefreshGeometry();
        if (GetSyncEnabled())
        {
            RegenerateGrid();
        }
    }

    public IList<Line> GetContrainedLines()
    {
        return cgal.GetCreasesAsLines();
    }

    public IList<CreaseLine> StaticLinesToDisplay()
    {
        return cgal.GetSplitLinesWithIndex().Select(convertIndexConstrainedLine).ToList();
    }

    public void RemoveCreases(IList<Line> l)
    {
        cgal.RemoveCreases(l);
        RefreshGeometry();
    }

    public int NumberOfModifedPoints()
    {
        return cgal.GetInteriorPointsCount();
    }

    public void SetElevationOffset(double thresh)
    {
        cgal.Simplify(thresh);
        RefreshGeometry();
    }

    /// <summary>
    /// v1 becomes the ray origin and v2 its direction vector. Only the first item of the
    /// intersection result is returned.
    /// </summary>
    public Mesh CreateMesh(XYZ v1, XYZ v2)
    {
        return cgal.IntersectWithRay(v1.ToPoint3d(), v2.ToVector3d()).Item1;
    }

    public void SplitRegular()
    {
    }

    /// <summary>
    /// The document argument is ignored. Only the triangulation is reset, and no geometry refresh
    /// follows.
    /// </summary>
    public void DeleteSurface(Document d)
    {
        cgal.Reset();
    }

    /// <summary>
    /// The flag is set before RefreshGeometry, so that call also updates all open views.
    /// </summary>
    public void EnableViewUpdates()
    {
        IsAutomaticViewRefreshEnabled = true;
        RefreshView(uidocument);
        RefreshGeometry();
    }

    /// <summary>
    /// Built with the private constructor, then its triangulation is replaced by cgal.Copy() and
    /// the refresh flag is copied over. The sync flag and helper fields are not set here.
    /// </summary>
    public ITopographyElement Clone()
    {
        return new TopographyMeshEditor(uidocument, type)
        {
            cgal = cgal.Copy(),
            IsAutomaticViewRefreshEnabled = IsAutomaticViewRefreshEnabled
        };
    }

    private CreaseLine convertIndexConstrainedLine((Line line, uint index) tpl)
    {
        return new CreaseLine(document, tpl.line, (int)tpl.index);
    }
}

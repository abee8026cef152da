/*
 * Keeps a constrained Delaunay triangulation in step with a Revit view. Each edit first changes
 * cdt. UpdateGraphics then pushes cdt's buffers to the direct-context visualisator and refreshes
 * the view. UpdateConstraints deletes the marked DirectShape elements and creates one shape per
 * constraint line. Edits that add, remove or move points also rebuild the temporary point markers.
 * UpdateUIDocument must run before any edit, because it sets the document, view, mark storage and
 * graphics manager those steps use.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CGALDotNetGeometry.Numerics;
using MeshProcessing.CGAL;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using MeshProcessing.Entities.TopoElementsNS;

internal sealed class TriangulationEditor : EditToolBase
{
    #region Private Fields

    private readonly HostContext hostContext;
    private readonly ConstrainedDelaunayTriangulation cdt;
    private MarkStorage markStorage;
    private Document document;
    private UIDocument uiDocument;

    private readonly IDirectContextVisualisator visualisatorManager;

    #endregion Private Fields

    /// <summary>
    /// Point markers keyed by XY position, so changing a point's Z keeps its existing marker.
    /// </summary>
    private Dictionary<Point2d, PointMarker> triangleFaces = new();
    private TemporaryGraphicsManager temporaryGraphicsManager;

    #region Public Constructors

    public TriangulationEditor(
        HostContext hostContext,
        IDirectContextVisualisator directContextVisualisator)
    {
        this.hostContext = hostContext;
        visualisatorManager = directContextVisualisator;
        // Starts with no points; points arrive through SetPoints.
        cdt = new ConstrainedDelaunayTriangulation(new List<Point3d>());
    }

    #endregion Public Constructors

    #region Public Methods

    public void UpdateUIDocument(
        UIDocument uiDocument)
    {
        this.uiDocument = uiDocument;
        document = uiDocument.Document;
        // A fresh MarkStorage per document; IsConstraintElement asks it which shapes to delete.
        markStorage = new MarkStorage();
        temporaryGraphicsManager = TemporaryGraphicsManager.GetTemporaryGraphicsManager(uiDocument.Document);
    }

    public void SetPoints(
        IList<XYZ> points)
    {
        cdt.AddPoints(points.Select(static x => x.XyzToPoint3d()).ToList());
        UpdateGraphics();
        UpdateConstraints();
        IdentifyPointsOutsideTIN();
    }

    /// <summary>
    /// Reconciles the markers with cdt: it removes markers whose XY position no longer exists, then
    /// adds one marker for each current point that has none.
    /// </summary>
    private void IdentifyPointsOutsideTIN()
    {
        IList<Point3d> currentPoints = cdt.GetPoints3D();
        // Computed before stale markers are removed; both steps read triangleFaces.
        List<Point3d> pointsToIdentify = currentPoints.Where(t => !triangleFaces.ContainsKey(t.ToPoint2d()))
            .ToList();

        HashSet<Point2d> currentPoints2D = currentPoints.Select(static x => x.ToPoint2d()).ToHashSet();
        foreach (Point2d point in triangleFaces.Where(t => !currentPoints2D.Contains(t.Key)).Select(static x => x.Key).ToList())
        {
            triangleFaces[point].RemoveFrom(temporaryGraphicsManager);
            triangleFaces.Remove(point);
        }

        foreach (Point3d point in pointsToIdentify)
        {
            PointMarker face = new(temporaryGraphicsManager, point.ToXyz());
            triangleFaces.Add(point.ToPoint2d(), face);
        }
    }

    private void UpdateGraphics()
    {
        // Rebuilds the geometry data before the visualisator reads cdt.
        cdt.UpdateGeometryData();
        visualisatorManager.SetBuffersFromTriangulation(cdt);
        uiDocument.RefreshActiveView();
    }

    public bool ContainsPoint(XYZ point)
    {
        return cdt.ContainsPoint(point.XyzToPoint3d());
    }

    public void RemovePoint(
        XYZ point)
    {
        RemovePoints(new List<XYZ>{point});
    }

    private void RemovePoints(
        List<XYZ> points)
    {
        cdt.RemovePoints(points.Select(static x => x.XyzToPoint3d()).ToList());
        UpdateGraphics();
        UpdateConstraints();
        IdentifyPointsOutsideTIN();
    }

    public void AddSplitLine(
        XYZ start,
        XYZ end)
    {
        cdt.AddSplitLine(start.XyzToPoint3d(), end.XyzToPoint3d());
        UpdateGraphics();
        UpdateConstraints();
    }

    private void UpdateConstraints()
    {
        // Deletes all previously created constraint shapes first, so recreating every constraint
        // below does not leave duplicates.
        CreateExistingConstraints();
        IList<Autodesk.Revit.DB.Line> constraints = cdt.GetConstraints();
        foreach (Autodesk.Revit.DB.Line constraint in constraints)
        {
            LineDirectShape newConstraint2D = new(document, constraint);
            newConstraint2D.CreateShape(document);
        }
    }

    private void CreateExistingConstraints()
    {
        // Collects non-type DirectShape elements that markStorage reports as marked.
        List<ElementId> elementIds = new FilteredElementCollector(document).WhereElementIsNotElementType()
            .OfClass(typeof(DirectShape))
            .Where(IsConstraintElement)
            .Select(static x => x.Id)
            .ToList();

        // Skips Delete when nothing was found.
        if (elementIds.IsNotNullOrEmpty())
        {
            document.Delete(elementIds);
        }
    }

    public void RaisePoints(
        IList<XYZ> points,
        double offset)
    {
        List<Point3d> point3Ds = points.Select(static x => x.XyzToPoint3d()).ToList();
        // Each target elevation is the point's current Z plus offset, e.g. Z 10 with offset 2.5
        // gives 12.5.
        List<double> offsets = points.Select(t => t.Z + offset).ToList();
        cdt.ChangePointsElevation(point3Ds, offsets);
        UpdateGraphics();
        UpdateConstraints();
    }

    public void SetElevation(IList<XYZ> points,
        double offset)
    {
        // Delegates to RaisePoints, so offset is added to each point's Z rather than replacing it.
        RaisePoints(points, offset);
    }

    public void MovePoints(
        IList<XYZ> points,
        XYZ offset)
    {
        // The offset XYZ becomes a Point3d and is then cast to Vector3d for the move.
        cdt.MovePoints(points.Select(static x => x.XyzToPoint3d()).ToList(), (Vector3d)offset.XyzToPoint3d());
        UpdateGraphics();
        UpdateConstraints();
        IdentifyPointsOutsideTIN();
    }

    #endregion Public Methods

    #region Private Methods

    private bool IsConstraintElement(Element element)
    {
        return markStorage.IsMarked(element);
    }

    #endregion Private Methods
}

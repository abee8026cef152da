using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PointCloudAnalyzer.Extensions;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Extensions;

internal sealed class DrapePreview
{
    private Autodesk.Revit.DB.Document _document;
    private Autodesk.Revit.UI.UIDocument _uiDocument;
    private AlignmentCreator.Common.Modes.EditMode.Management.EditMode _editMode;

    /// <summary>
    /// Preview geometry uses magenta so it stands out from the alignment.
    /// </summary>
    private Autodesk.Revit.DB.Color _previewColor = new Autodesk.Revit.DB.Color(255, 0, 255);

    /// <summary>
    /// The element showing the drape preview; it is null until a preview is built.
    /// </summary>
    public Autodesk.Revit.DB.DirectShape PreviewShape;

    public DrapePreview(Autodesk.Revit.DB.Document document, AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
    {
        _document = document;
        _uiDocument = new Autodesk.Revit.UI.UIDocument(document);
        _editMode = editMode;
    }

    /// <summary>
    /// Shows markers where the alignment, lifted by the offset, drops onto the surface: its base
    /// vertices and its trajectory samples thinned by the break angle. Misses are dropped.
    /// </summary>
    public void CreatePreviewHelpLine(List<Mesh> meshes, double offset, double angleDelta)
    {
        AlignmentStructure structure = _editMode?.GetEnvAlignment()?.Structure;
        if (structure == null)
            return;
        XYZ upDirection = XYZ.BasisZ * offset;

        // Sorting by station puts the points in their order along the path for the simplification.
        List<XYZ> vertices = DropVertically(meshes, SamplePoints(structure).Select(p => p + upDirection)).DistinctXYZ(9).OrderBy(p => structure.GetStationByPoint(p, out _)).ToList();
        SimplifyPolyline(vertices, angleDelta);

        List<XYZ> points = DropVertically(meshes, structure.BaseVertexPoints.Select(v => v.Position + upDirection));
        points.AddRange(vertices);
        List<GeometryObject> markers = points.Select(p => (GeometryObject)Point.Create(p)).ToList();

        Transaction transaction = new Transaction(_document);
        if (!_document.IsModifiable)
            transaction.Start("Display Marker_ByCreateShape");
        if (PreviewShape?.IsValidObject != true)
        {
            PreviewShape = DirectShape.CreateElement(_document, new ElementId((BuiltInCategory)(-2001012)));
            PreviewShape.SetPresentationType(true);
            OverrideGraphicSettings style = new OverrideGraphicSettings();
            style.SetProjectionLineColor(_previewColor);
            _uiDocument.SetOverrideGraphicsOnOpenedViews(PreviewShape, style);
        }
        TriangleMeshCache.SetShape(PreviewShape, markers);
        if (transaction.HasStarted())
            transaction.Commit();
    }

    /// <summary>
    /// Drapes a clone of the alignment onto the surface: user vertices over the surface are
    /// removed, base vertices take the surface height plus the offset, and the thinned trajectory
    /// samples become new user vertices. The result is recorded as a new state.
    /// </summary>
    public void CreateHelpLine(List<Mesh> meshes, double offset, double angleDelta)
    {
        EnvAlignment alignment = _editMode?.GetEnvAlignment()?.Clone();
        if (alignment?.Structure == null)
            return;

        List<VertexPoint> verticesToRemove = alignment.Structure.UserVertexPoints.Where(v => DropVertically(meshes, v.Position) != null).ToList();
        if (verticesToRemove.Any())
        {
            alignment.Structure.RemoveVertexPoints(verticesToRemove);
            _editMode.ElementsForRemoving.AddRange(verticesToRemove.Select(p => p.Element).Where(e => e != null));
        }

        // Vertices off the surface keep their elevation.
        foreach (VertexPoint vertex in alignment.Structure.BaseVertexPoints)
        {
            double? elevation = DropVertically(meshes, vertex.Position);
            if (elevation != null)
                vertex.SetElevation(elevation.Value + offset);
        }

        List<XYZ> drapedPoints = DropVertically(meshes, SamplePoints(_editMode.GetEnvAlignment().Structure).Select(p => p + XYZ.BasisZ))
            .DistinctXYZ(9).Select(p => p + XYZ.BasisZ * offset).OrderBy(p => _editMode.GetEnvAlignment().Structure.GetStationByPoint(p, out _)).ToList();
        SimplifyPolyline(drapedPoints, angleDelta);

        foreach (XYZ point in drapedPoints)
        {
            // A failure on one point only skips that point.
            try
            {
                alignment.Structure.GetStationByPoint(point, out TrajectoryCurve trajectoryCurve);
                if (trajectoryCurve == null)
                    continue;
                VertexPoint newVertexPoint = alignment.Structure.AddVertexPoint(trajectoryCurve, point, null, true);
                if (newVertexPoint != null)
                    _editMode._styler?.CreateUserVertexPoint(newVertexPoint);
            }
            catch (System.Exception)
            {
            }
        }

        alignment.Structure.RebuildAlignment();
        AlignmentStatesManager.Add(_document, new AlignmentState(alignment, AlignmentGeometryOperations.Drape));
        _editMode.Alignment = alignment;
    }

    /// <summary>
    /// Removes each inner point whose break angle to its thinned right neighbour is at most
    /// angleDelta (radians), walking backwards.
    /// </summary>
    public void SimplifyPolyline(List<XYZ> points, double angleDelta)
    {
        for (int c = points.Count - 2; c >= 1; c--)
        {
            XYZ d = points[c].Subtract(points[c - 1]).Normalize();
            XYZ e = points[c + 1].Subtract(points[c]).Normalize();
            XYZ m = XYZ.BasisZ.CrossProduct(d).CrossProduct(d);
            XYZ o = XYZ.BasisZ.CrossProduct(e).CrossProduct(e);
            if (m.AngleTo(o) <= angleDelta)
                points.RemoveAt(c);
        }
    }

    /// <summary>
    /// A line gives its origin and its end point; other curves give their tessellation points.
    /// </summary>
    private static IEnumerable<XYZ> SamplePoints(AlignmentStructure structure)
    {
        foreach (TrajectoryCurve trajectoryCurve in structure.TrajectoryCurves.Where(c => c?.Curve != null))
        {
            if (trajectoryCurve.Curve is Line line)
            {
                yield return line.Origin;
                yield return line.GetEndPoint(1);
            }
            else
            {
                foreach (XYZ point in trajectoryCurve.Curve.Tessellate())
                    yield return point;
            }
        }
    }

    /// <summary>
    /// The points dropped vertically onto the meshes; points over no mesh are left out.
    /// </summary>
    private static List<XYZ> DropVertically(List<Mesh> meshes, IEnumerable<XYZ> points)
    {
        List<XYZ> dropped = new List<XYZ>();
        foreach (XYZ point in points)
        {
            double? elevation = DropVertically(meshes, point);
            if (elevation.HasValue)
                dropped.Add(new XYZ(point.X, point.Y, elevation.Value));
        }
        return dropped;
    }

    /// <summary>
    /// The highest Z of the meshes' triangles under the point in plan, or null when none is.
    /// </summary>
    private static double? DropVertically(List<Mesh> meshes, XYZ point)
    {
        double? elevation = null;
        foreach (Mesh mesh in meshes.Where(m => m != null))
        {
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                XYZ a = triangle.get_Vertex(0), b = triangle.get_Vertex(1), c = triangle.get_Vertex(2);
                double det = (b.Y - c.Y) * (a.X - c.X) + (c.X - b.X) * (a.Y - c.Y);
                if (System.Math.Abs(det) < 1e-12)
                    continue;
                double u = ((b.Y - c.Y) * (point.X - c.X) + (c.X - b.X) * (point.Y - c.Y)) / det;
                double v = ((c.Y - a.Y) * (point.X - c.X) + (a.X - c.X) * (point.Y - c.Y)) / det;
                double w = 1 - u - v;
                if (u < -1e-9 || v < -1e-9 || w < -1e-9)
                    continue;
                double z = u * a.Z + v * b.Z + w * c.Z;
                if (elevation == null || z > elevation)
                    elevation = z;
            }
        }
        return elevation;
    }
}

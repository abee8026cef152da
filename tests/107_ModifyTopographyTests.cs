using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.SculpturingEditMode;
using ModifyTopography.Geometry.ToposolidCreation;
using ModifyTopography.Geometry.Triangulation;
using ModifyTopography.Geometry.Triangulation.Delaunay;
using ModifyTopography.Events;
using ModifyTopography.Geometry;
using ModifyTopography.Others;
using ModifyTopography.Selection;
using ModifyTopography.Storages;
using Xunit;

// The tool has no command or application in any part (nothing creates its window or raises its handlers):
// these tests run the pieces of 107_ModifyTopography that its handlers call, as the tool joins them.
public class ModifyTopographyTests
{
    [Fact]
    public void FailuresHandler_ResolvesAMissingSketchLoop_AndCommitsAPointOffTheSurface()
    {
        var doc = new Document();
        foreach (var id in new[] { BuiltInFailures.SketchFailures.NoLoops, BuiltInFailures.SiteFailures.PointNotInSurface })
            if (FailureDefinition.Find(id) == null)
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Error, "failure");
        int left = -1;
        void Observe(object sender, Autodesk.Revit.DB.Events.FailuresProcessingEventArgs args) => left = args.GetFailuresAccessor().GetFailureMessages().Count;
        doc.Application.FailuresProcessing += Failures.FailuresProcessingHandler;
        doc.Application.FailuresProcessing += Observe;
        (TransactionStatus, int) Commit(FailureDefinitionId failure)
        {
            using (var transaction = new Transaction(doc, "edit"))
            {
                transaction.Start();
                doc.PostFailure(new FailureMessage(failure));
                return (transaction.Commit(), left);
            }
        }

        try
        {
            Assert.Equal((TransactionStatus.Committed, 0), Commit(BuiltInFailures.SketchFailures.NoLoops));
            Assert.Equal((TransactionStatus.Committed, 1), Commit(BuiltInFailures.SiteFailures.PointNotInSurface));
        }
        finally
        {
            doc.Application.FailuresProcessing -= Failures.FailuresProcessingHandler;
            doc.Application.FailuresProcessing -= Observe;
        }
    }

    [Fact]
    public void DialogShowing_AnswersTheDiscardedSketchDialogOnly()
    {
        var discarded = new DialogBoxShowingEventArgs("TaskDialog_Sketch_Discarded");
        var other = new DialogBoxShowingEventArgs("TaskDialog_Other");

        DialogShowProcessor.AppDialogShowing(null, discarded);
        DialogShowProcessor.AppDialogShowing(null, other);

        Assert.Equal(6, discarded.OverriddenResult);
        Assert.Null(other.OverriddenResult);
    }

    [Fact]
    public void MarkStorage_MarksTheTerrain_AndClearsTheMarks()
    {
        var doc = new Document();
        var surface = TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(0, 10, 0) });
        doc.AddElement(new Element());

        MarkStorage.SetMark(surface);
        var marked = new FilteredElementCollector(doc).WherePasses(MarkStorage.StorageFilter).ToList();
        MarkStorage.DeleteMarkedElements(doc);

        Assert.Equal(new[] { surface.Id }, marked.Select(e => e.Id));
        Assert.Empty(new FilteredElementCollector(doc).WherePasses(MarkStorage.StorageFilter).ToList());
    }

    [Fact]
    public void DocumentChecker_AcceptsOnlyTheToolsOwnDocument()
    {
        var own = new Document { Title = "Site" };
        var other = new Document { Title = "Other" };

        GlobalSettings.Document = null;
        Assert.False(DocumentChecker.Validator(own));
        GlobalSettings.Document = own;
        Assert.True(DocumentChecker.Validator(new Document { Title = "SITE" }));
        Assert.False(DocumentChecker.Validator(other));
        GlobalSettings.Document = null;
    }

    [Fact]
    public void SelectionOptions_AreTurnedOffForPicking_AndRestoredAfter()
    {
        var options = SelectionUIOptions.GetSelectionUIOptions();
        options.DragOnSelection = true;
        options.SelectPinned = true;

        SelectionUIOptionsManager.Set();
        var whilePicking = (options.DragOnSelection, options.SelectPinned);
        SelectionUIOptionsManager.Reset();

        Assert.Equal((false, false), whilePicking);
        Assert.Equal((true, true), (options.DragOnSelection, options.SelectPinned));
    }

    [Fact]
    public void PointInPolygon_ByTheLoopsOutline()
    {
        var loop = CurveLoop.Create(new List<Curve>
        {
            Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)),
            Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0)),
            Line.CreateBound(new XYZ(10, 10, 0), new XYZ(0, 10, 0)),
            Line.CreateBound(new XYZ(0, 10, 0), XYZ.Zero)
        });

        Assert.True(PolygonFunctions.PointInPolygon(new XYZ(5, 5, 3), loop));
        Assert.False(PolygonFunctions.PointInPolygon(new XYZ(15, 5, 0), loop));
    }

    private static CurveLoop Square(double min, double max, double z = 0) => CurveLoop.Create(new List<Curve>
    {
        Line.CreateBound(new XYZ(min, min, z), new XYZ(max, min, z)),
        Line.CreateBound(new XYZ(max, min, z), new XYZ(max, max, z)),
        Line.CreateBound(new XYZ(max, max, z), new XYZ(min, max, z)),
        Line.CreateBound(new XYZ(min, max, z), new XYZ(min, min, z))
    });

    private static TopographySurface MarkedSurface(Document doc)
    {
        var surface = TopographySurface.Create(doc, new List<XYZ> { new XYZ(0, 0, -3), new XYZ(20, 0, 0), new XYZ(20, 20, 2), new XYZ(0, 20, 0) });
        MarkStorage.SetMark(surface);
        GlobalSettings.Document = doc;
        return surface;
    }

    [Fact]
    public void GridBuilder_KeepsTheGridOverTheTerrain_InsideTheRegion_OrOutsideWhenInverted()
    {
        var doc = new Document();
        MarkedSurface(doc);
        EditingSettings.GridSettings.GridSize = 5;
        EditingSettings.GridSettings.Rotation = -1;
        EditingSettings.GridSettings.Region = null;
        EditingSettings.GridSettings.InvertRegion = false;
        GridBuilder.IsGridUpdated = true;
        try
        {
            GridBuilder.CreateGrid();
            var all = EditingSettings.GridSettings.GridVertices;
            int lines = EditingSettings.GridSettings.HorizontalLines.Count + EditingSettings.GridSettings.VerticalLines.Count;
            int drawn = new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).GetElementCount();
            GridBuilder.RemoveGrid();

            EditingSettings.GridSettings.Region = new List<CurveLoop> { Square(0, 10) };
            GridBuilder.CreateGrid(false);
            var inside = EditingSettings.GridSettings.GridVertices;
            EditingSettings.GridSettings.InvertRegion = true;
            GridBuilder.CreateGrid(false);
            var outside = EditingSettings.GridSettings.GridVertices;

            Assert.Equal(4, EditingSettings.GridSettings.ExtremeElevation);
            Assert.Equal(16, all.Count);
            Assert.All(all, v => Assert.True(v.X >= 0 && v.X <= 20 && v.Y >= 0 && v.Y <= 20 && System.Math.Abs(v.Z - 4) < 1e-9));
            Assert.Equal((24, 24), (lines, drawn));
            Assert.Equal((0, 0), (new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).GetElementCount(), new FilteredElementCollector(doc).OfClass(typeof(SketchPlane)).GetElementCount()));
            Assert.Equal(4, inside.Count);
            Assert.Equal(12, outside.Count);
            Assert.Empty(inside.Intersect(outside));
        }
        finally
        {
            EditingSettings.GridSettings.Region = null;
            EditingSettings.GridSettings.InvertRegion = false;
            GlobalSettings.Document = null;
        }
    }

    [Fact]
    public void StatesController_TheActiveStateMatchesTheTerrainOnlyWhileItHoldsItsPoints()
    {
        var doc = new Document();
        var surface = MarkedSurface(doc);
        var other = TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, new XYZ(5, 0, 1), new XYZ(0, 5, 1) });
        try
        {
            bool none = ModifyTopographyStatesController.IsActiveState();
            ModifyTopographyStatesController.ActiveState = new ModifyTopographyState(EditMode.Smoothing, new TopographySurfaceMT(surface));
            bool same = ModifyTopographyStatesController.IsActiveState();
            ModifyTopographyStatesController.ActiveState = new ModifyTopographyState(EditMode.Inflation, new TopographySurfaceMT(other));

            Assert.Equal((false, true), (none, same));
            Assert.False(ModifyTopographyStatesController.IsActiveState());
        }
        finally
        {
            ModifyTopographyStatesController.ActiveState = null;
            GlobalSettings.Document = null;
        }
    }

    [Fact]
    public void ToposolidRebuilder_KeepsOldPointsOutsideTheRegion_TakesNewPointsInside_AndReplacesTheTerrain()
    {
        var doc = new Document();
        var level = Level.Create(doc, 0);
        var type = doc.AddElement(new ToposolidType(1.0, false));
        Toposolid old;
        using (var transaction = new Transaction(doc, "toposolid"))
        {
            transaction.Start();
            old = Toposolid.Create(doc, new List<CurveLoop> { Square(0, 20) }, new List<XYZ> { new XYZ(5, 5, 1), new XYZ(15, 15, 1) }, type.Id, level.Id);
            transaction.Commit();
        }
        MarkStorage.SetMark(old);
        GlobalSettings.Document = doc;
        EditingSettings.GridSettings.Region = new List<CurveLoop> { Square(10, 20) };
        try
        {
            var rebuilt = ToposolidRebuilder.RebuildingToposolid(new List<XYZ> { new XYZ(12, 12, 3), new XYZ(5, 15, 3) }, new List<XYZ>(), old);
            var interior = new ToposolidMT(rebuilt).InteriorPoints;

            Assert.False(old.IsValidObject);
            Assert.Equal(rebuilt.Id, TopoContainer.Toposolid.Id);
            Assert.Contains(interior, p => p.IsAlmostEqualTo(new XYZ(5, 5, 1)));
            Assert.Contains(interior, p => p.IsAlmostEqualTo(new XYZ(12, 12, 3)));
            Assert.DoesNotContain(interior, p => p.IsAlmostEqualTo(new XYZ(15, 15, 1)) || p.IsAlmostEqualTo(new XYZ(5, 15, 3)));
        }
        finally
        {
            EditingSettings.GridSettings.Region = null;
            GlobalSettings.Document = null;
        }
    }

    [Fact]
    public void Delaunator_TriangulatesThePointsInPlan_CoveringTheirHullOnce()
    {
        var points = new List<XYZ> { XYZ.Zero, new XYZ(10, 0, 1), new XYZ(10, 10, 2), new XYZ(0, 10, 1), new XYZ(5, 5, 4), new XYZ(2, 7, 0) };

        var mesh = MeshFunctions.CreateDMesh(new Delaunator(points));
        double area = mesh.TriangleIndices().Sum(t => System.Math.Abs((mesh.GetTriVertex(t, 1) - mesh.GetTriVertex(t, 0)).xy.Cross((mesh.GetTriVertex(t, 2) - mesh.GetTriVertex(t, 0)).xy)) / 2);

        Assert.Equal(6, mesh.VertexIndices().Count());
        Assert.Equal(6, mesh.TriangleCount);
        Assert.Equal(100, area, 9);
    }

    [Fact]
    public void SplitMeshByVerticalPlanes_GivesOneRowPerPlane_ResampledAtTheGridStep_WithoutItsEnds()
    {
        var mesh = MeshFunctions.CreateDMesh(new Delaunator(new List<XYZ> { XYZ.Zero, new XYZ(20, 0, 0), new XYZ(20, 20, 0), new XYZ(0, 20, 0) }));
        EditingSettings.GridSettings.GridSize = 5;

        var rows = mesh.SplitMeshByVerticalPlanes(new List<g3.Plane3d> { new g3.Plane3d(new g3.Vector3d(1, 0, 0), new g3.Vector3d(10, 0, 0)) });

        var row = Assert.Single(rows);
        Assert.All(row.Vertices, v => Assert.Equal(10, v.x, 9));
        Assert.Equal(new double[] { 5, 10, 15 }, row.Vertices.Select(v => System.Math.Round(v.y, 9)).OrderBy(y => y));
    }

    [Fact]
    public void SmoothOutPreview_OverANarrowTerrain_TakesTheSpokesThatHitItOnlyPartly()
    {
        var doc = new Document();
        // A strip 20 ft long and 4 ft wide; the brush, 5 ft in radius, reaches past both long sides.
        var strip = TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, new XYZ(20, 0, 0), new XYZ(20, 4, 1), new XYZ(0, 4, 1) },
            new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3) });
        var view = doc.AddElement(new View3D());
        GlobalSettings.Document = doc;
        double extreme = EditingSettings.GridSettings.ExtremeElevation;
        EditingSettings.GridSettings.ExtremeElevation = 10;
        EditingSettings.GridSettings.Region = null;
        EditingSettings.SculpturingSettings.OperationType = SculpturingOperationType.SmoothOut;
        EditingSettings.SculpturingSettings.ShapeSize = 5;
        EditingSettings.SculpturingSettings.PointDensity = 4;
        try
        {
            Sculpturing.RedrawPreview(new XYZ(10, 2, 0.5), new ReferenceIntersector(new List<ElementId> { strip.Id }, FindReferenceTarget.Mesh, view));

            Assert.NotEmpty(EditingSettings.SculpturingSettings.PointsForAdding);
            Assert.All(EditingSettings.SculpturingSettings.PointsForAdding, p => Assert.InRange(p.Y, -1e-9, 4 + 1e-9));
        }
        finally
        {
            EditingSettings.SculpturingSettings.OperationType = SculpturingOperationType.Gain;
            EditingSettings.SculpturingSettings.ShapeSize = -1;
            EditingSettings.SculpturingSettings.PointDensity = 5;
            EditingSettings.SculpturingSettings.PointsForAdding = new List<XYZ>();
            EditingSettings.SculpturingSettings.PointsPreview = null;
            EditingSettings.GridSettings.ExtremeElevation = extreme;
            GlobalSettings.Document = null;
        }
    }

    [Fact]
    public void DistinctPoints_KeepsTheCoordinates_WhereTheDecimalSeparatorIsAComma()
    {
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        var comma = new System.Globalization.CultureInfo("de-DE");
        System.Threading.Thread.CurrentThread.CurrentCulture = comma;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = comma;
        try
        {
            var points = PointFunctions.DistinctPoints(new List<XYZ> { new XYZ(1.5, 2.25, 3), new XYZ(1.5, 2.25, 3), new XYZ(4, 5.5, 6.75) });

            Assert.Equal(new[] { (1.5, 2.25, 3.0), (4.0, 5.5, 6.75) }, points.Select(p => (p.X, p.Y, p.Z)));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
        }
    }
}

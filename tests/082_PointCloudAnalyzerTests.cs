using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Models;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.PointClouds;
using Autodesk.Revit.UI;
using PointCloudAnalyzer;
using PointCloudAnalyzer.Analysis;
using PointCloudAnalyzer.DB;
using PointCloudAnalyzer.Geometry;
using PointCloudAnalyzer.PointCloudToTopography.UI;
using Xunit;

namespace EnvLoader.Tests
{
    // 082_PointCloudAnalyzer: its application, the point cloud to topography command and the analysis behind it.
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event
    public class PointCloudAnalyzerTests
    {
        // The ground of the stand-in cloud: a slope, 20 ft above the level at the origin.
        private static double Ground(double x, double y) => 20 + 0.1 * x + 0.05 * y;

        // A cloud of 25 x 25 points, 2 ft apart, on the ground; placed moved by (100, 0, 0).
        private static (Document, UIApplication, PointCloudInstance) CloudProject()
        {
            var doc = new Document();
            var cloud = doc.AddElement(new PointCloudInstance { TotalTransform = Transform.CreateTranslation(new XYZ(100, 0, 0)) });
            for (int i = 0; i < 25; i++)
                for (int j = 0; j < 25; j++)
                    cloud.Points.Add(new CloudPoint(2 * i, 2 * j, Ground(100 + 2 * i, 2 * j), 0));
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            return (doc, uiapp, cloud);
        }

        // The session the command starts on the cloud, with the window's choices: maximum points, reduce mode.
        private static void StartSession(Document doc, PointCloudInstance cloud, int maximum, int reduceMode)
        {
            SessionState.StartSession(cloud);
            SessionState.TargetLevel = doc.AddElement(new Level { Elevation = 0 });
            SessionState.TargetElementType = doc.AddElement(new ToposolidType(1.0, false));
            // The window does not open here (WPF); the session holds it with the values its fields take.
            var window = (PrimaryWindow)FormatterServices.GetUninitializedObject(typeof(PrimaryWindow));
            window.MaximumNumberOfPointsInTopo = maximum;
            SessionState.MainWindow = window;
            PrimaryWindow.ReduceMode = reduceMode;
        }

        private static void RunHostEvents(UIApplication uiapp)
        {
            for (int i = 0; i < 5; i++)
                ExternalEvent.ExecutePending(uiapp);
        }

        private static List<XYZ> TerrainPoints(Element toposolid) =>
            ((Toposolid)toposolid).GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position).ToList();

        [Fact]
        public void ApplicationStartsAndStopsWithNothingToSetUp()
        {
            var application = new UIControlledApplication();
            var app = new TopographyFromPointCloudApp();

            Assert.Equal(Result.Succeeded, app.OnStartup(application));
            Assert.Equal(Result.Succeeded, app.OnShutdown(application));
        }

        [Fact]
        public void Command_IsRefusedByTheLicenceCheck()
        {
            var (_, uiapp, _) = CloudProject();
            string message = null;

            Assert.Throws<UnauthorizedAccessException>(() => new PointCloudToTopographyCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void Create_HandsOnToTheProcessing_Cancel_ToTheClosing_AndEitherEndsTheSession()
        {
            var (doc, uiapp, cloud) = CloudProject();
            StartSession(doc, cloud, 1000, 0);
            SessionState.UseSelectedRegion = true; // the window's Create

            AnalysisCommandHandler.AnalysisEvent.Raise();
            ExternalEvent.ExecutePending(uiapp);

            Assert.True(PointCloudProcessHandler.ProcessEvent.IsPending);
            Assert.False(CloseAnalysisHandler.CloseEvent.IsPending);
            // Under Mono the sampling ends at its progress window's first report (Mono's WindowsBase lacks
            // Dispatcher.Invoke(Action, DispatcherPriority)): the terrain's steps are tested on their own below.
            RunHostEvents(uiapp);
            Assert.Null(SessionState.MainWindow);
            Assert.False(SessionState.UseSelectedRegion);

            StartSession(doc, cloud, 1000, 0); // the window's Cancel leaves UseSelectedRegion unset
            AnalysisCommandHandler.AnalysisEvent.Raise();
            ExternalEvent.ExecutePending(uiapp);

            Assert.True(CloseAnalysisHandler.CloseEvent.IsPending);
            Assert.False(PointCloudProcessHandler.ProcessEvent.IsPending);
            RunHostEvents(uiapp);
            Assert.Null(SessionState.MainWindow);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).ToElements());
        }

        [Fact]
        public void ARolledBackTransaction_HandsOnToTheProcessingOrTheClosing_OtherChangesDoNot()
        {
            var (doc, uiapp, cloud) = CloudProject();
            StartSession(doc, cloud, 1000, 0);
            DocumentChangedEventArgs Change(UndoOperation operation) => new DocumentChangedEventArgs(doc, operation, new List<string>());

            DocumentChangeHandler.OnDocumentChanged(null, Change(UndoOperation.TransactionCommitted));
            Assert.False(CloseAnalysisHandler.CloseEvent.IsPending);
            DocumentChangeHandler.OnDocumentChanged(null, Change(UndoOperation.TransactionRolledBack));
            Assert.True(CloseAnalysisHandler.CloseEvent.IsPending);
            RunHostEvents(uiapp);

            StartSession(doc, cloud, 1000, 0);
            SessionState.UseSelectedRegion = true;
            DocumentChangeHandler.OnDocumentChanged(null, Change(UndoOperation.TransactionRolledBack));
            Assert.True(PointCloudProcessHandler.ProcessEvent.IsPending);
            RunHostEvents(uiapp);
        }

        [Fact]
        public void Terrain_OfTheRegionsCloudPoints_StandsOnTheirGround_InPiecesOfTheMaximum()
        {
            var (doc, _, cloud) = CloudProject();
            StartSession(doc, cloud, 300, 0);
            var points = new PointCloudAnalysis(cloud).FindPoints(SessionState.SelectedSolid).CloudPointsInRevitModel;
            Assert.Equal(625, points.Count);

            var pieces = PointCloudAnalyzer.TopographyBuilder.CreateTopographySurfaces(doc, points, 300, 300);

            Assert.InRange(pieces.Count, 3, 4);
            Assert.Equal(pieces.Count, new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).GetElementCount());
            Assert.All(pieces, piece => Assert.InRange(TerrainPoints(piece).Count, 3, 360));
            Assert.All(pieces.SelectMany(TerrainPoints), p => Assert.Equal(Ground(p.X, p.Y), p.Z, 4)); // cloud points are single precision
        }

        [Fact]
        public void Analysis_FindsTheCloudsPointsInsideARegion_InModelCoordinates()
        {
            var (_, _, cloud) = CloudProject();
            var region = PointCloudAnalyzer.GeometryExtensions.BoxSolid(new BoundingBoxXYZ { Min = new XYZ(109, 9, 0), Max = new XYZ(115, 13, 40) }, 0);

            var points = new PointCloudAnalysis(cloud) { NumberOfPoints = 5 }.FindPoints(region).CloudPointsInRevitModel;
            Assert.Equal(5, points.Count);
            points = new PointCloudAnalysis(cloud).FindPoints(region).CloudPointsInRevitModel;

            // x 110 .. 114 and y 10 .. 12: 3 x 2 points.
            Assert.Equal(6, points.Count);
            Assert.All(points, p => Assert.True(p.X >= 110 && p.X <= 114 && p.Y >= 10 && p.Y <= 12 && Math.Abs(p.Z - Ground(p.X, p.Y)) < 1e-4));
        }

        [Fact]
        public void RegionReset_PutsTheAnalysisBackOnTheWholeCloud()
        {
            var (doc, uiapp, cloud) = CloudProject();
            StartSession(doc, cloud, 1000, 0);
            SessionState.MainWindow = null;
            SessionState.SelectedSolid = PointCloudAnalyzer.GeometryExtensions.BoxSolid(new BoundingBoxXYZ { Min = new XYZ(110, 10, 0), Max = new XYZ(112, 12, 30) }, 0);

            RefreshHandler2.RefreshEvent.Raise();
            RunHostEvents(uiapp);

            var box = SessionState.SelectedSolid.GetBoundingBox();
            Assert.Equal(100, box.Min.X, 6);
            Assert.Equal(148, box.Max.X, 6);
            Assert.Equal(48, box.Max.Y, 6);
        }

        [Fact]
        public void Triangulator_TriangulatesInPlan_KeepingEachPointsHeight()
        {
            // A 3 x 3 grid: 8 triangles; its heights ride along.
            var grid = Enumerable.Range(0, 9).Select(k => (IPoint)new PointD(k % 3, k / 3, k)).ToArray();
            var triangulator = new DelaunayTriangulator(grid);

            Assert.Equal(24, triangulator.GetTriangles().Length);
            var mesh = MeshPlaneSlicer.ToMesh(triangulator);
            Assert.Equal(8, mesh.TriangleCount);
            Assert.Contains(new g3.Vector3d(1, 1, 4), mesh.Vertices());

            Assert.ThrowsAny<Exception>(() => new DelaunayTriangulator(new IPoint[] { new PointD(0, 0), new PointD(1, 1), new PointD(2, 2) }));
        }

        [Fact]
        public void Slicer_CutsTheMeshWhereThePlaneCrossesIt_AndReducesItToAVertexCount()
        {
            var points = new List<IPoint>();
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 6; j++)
                    points.Add(new PointD(i, j, Ground(i, j)));
            var triangulator = new DelaunayTriangulator(points.ToArray());

            var cut = MeshPlaneSlicer.SectionPoints(MeshPlaneSlicer.ToMesh(triangulator), new g3.Plane3d(new g3.Vector3d(1, 0, 0), new g3.Vector3d(2.5, 0, 0)));
            Assert.InRange(cut.Count, 6, 12);
            Assert.All(cut, p => Assert.Equal(2.5, p.x, 9));
            Assert.All(cut, p => Assert.Equal(Ground(p.x, p.y), p.z, 9));

            var reduced = MeshPlaneSlicer.ReduceMesh(triangulator, 10, false);
            Assert.Equal(10, reduced.VertexIndices().Count());
        }

        [Fact]
        public void Partition_SplitsThePointsIntoPiecesOfTheMaximum_SharingTheirSeams()
        {
            var points = new List<XYZ>();
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 4; j++)
                    points.Add(new XYZ(i, j, Ground(i, j)));

            var pieces = PointCloudAnalyzer.TopographyBuilder.PartitionPoints(points, 15, 15);

            Assert.InRange(pieces.Count, 5, 7);
            Assert.All(points, p => Assert.Contains(pieces, piece => piece.Any(q => q.IsAlmostEqualTo(p))));
            // The points where the mesh is cut between two pieces go into both.
            Assert.True(pieces.Sum(piece => piece.Count) > points.Count);
            Assert.All(pieces.SelectMany(p => p), p => Assert.Equal(Ground(p.X, p.Y), p.Z, 6));

            Assert.Single(PointCloudAnalyzer.TopographyBuilder.PartitionPoints(points, 0, 15));
        }

        [Fact]
        public void Partition_CutsTheMeshAtTheSeamBetweenTwoPieces_NotAlongThem()
        {
            var points = new List<XYZ>();
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 4; j++)
                    points.Add(new XYZ(i, j, Ground(i, j)));

            var pieces = PointCloudAnalyzer.TopographyBuilder.PartitionPoints(points, 15, 15);

            // Each piece is a band of the 9 x 3 grid: short of the grid's whole length or width.
            Assert.All(pieces, piece => Assert.True(piece.Max(p => p.X) - piece.Min(p => p.X) < 9 || piece.Max(p => p.Y) - piece.Min(p => p.Y) < 3));
        }

        [Fact]
        public void SurfaceSlice_KeepsTheHeightsOfTheMeshWhereThePlaneCrossesIt()
        {
            // A 3 x 3 grid of the ground, 8 triangles, cut at x = 0.5.
            var vertices = Enumerable.Range(0, 9).Select(k => new XYZ(k % 3, k / 3, Ground(k % 3, k / 3))).ToList();
            var triangles = new[] { 0, 1, 3, 4 }.SelectMany(k => new[] { new[] { k, k + 1, k + 4 }, new[] { k, k + 4, k + 3 } }).ToList();
            var loops = TopographyBuilder2.SliceMesh(new Mesh(vertices, triangles), Plane.CreateByNormalAndOrigin(XYZ.BasisX, new XYZ(0.5, 0, 0)));

            var ends = loops.SelectMany(loop => loop).SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            Assert.NotEmpty(ends);
            Assert.All(ends, p => Assert.Equal(Ground(0.5, p.Y), p.Z, 9));
        }

        [Fact]
        public void ModelCurve_MovedToALevel_StandsAtItsHeight_InAProjectOfTwoPlans()
        {
            var doc = new Document();
            var level = doc.AddElement(new Level { Elevation = 0 });
            ModelCurve curve;
            using (var t = new Transaction(doc))
            {
                t.Start("plans");
                for (int i = 0; i < 2; i++)
                    ViewPlan.Create(doc, ElementId.InvalidElementId, level.Id)
                        .AddParameter(new Parameter(new InternalDefinition("Top", BuiltInParameter.VIEWER_BOUND_OFFSET_TOP), StorageType.Double));
                curve = doc.Create.NewModelCurve(Line.CreateBound(new XYZ(0, 0, 3), new XYZ(5, 0, 3)), SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 3))));
                t.Commit();
            }

            var moved = curve.MoveModelCurveToLevel(doc, 10);

            Assert.True(moved.IsValidObject);
            Assert.Equal(10, moved.GeometryCurve.GetEndPoint(0).Z, 9);
        }

        [Fact]
        public void Thinner_DropsPointsWithTooFewNeighbours()
        {
            var points = Enumerable.Range(0, 10).Select(i => new XYZ(i * 0.5, 0, 0)).ToList();
            points.Add(new XYZ(20, 20, 0));

            var kept = new PointThinner { NeighborCount = 2, SearchRadius = 1.0 }.ThinPoints(points);

            Assert.Equal(10, kept.Count);
            Assert.DoesNotContain(points.Last(), kept);
        }

        [Fact]
        public void PolygonContainsPointsInsideAConcaveOutlineInEitherWinding()
        {
            // An L from (0, 0) to (2, 2) without its top-right square.
            var outline = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(1, 1, 0), new XYZ(1, 2, 0), new XYZ(0, 2, 0) };
            var reversed = new List<XYZ>(outline);
            reversed.Reverse();

            foreach (var polygon in new[] { outline, reversed })
            {
                Assert.True(PolygonFunctions.PolygonContains(new XYZ(0.5, 1.5, 7), polygon));
                Assert.True(PolygonFunctions.PolygonContains(new XYZ(1.5, 0.5, 0), polygon));
                Assert.False(PolygonFunctions.PolygonContains(new XYZ(1.5, 1.5, 0), polygon));
                Assert.False(PolygonFunctions.PolygonContains(new XYZ(3, 0.5, 0), polygon));
            }

            Assert.False(PolygonFunctions.PolygonContains(XYZ.Zero, new List<XYZ> { XYZ.Zero, XYZ.BasisX }));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    public class ResultingSurfaceIoCTests
    {
        private static Solid Box(double x)
        {
            var corners = new[] { new XYZ(x, 0, 0), new XYZ(x + 1, 0, 0), new XYZ(x + 1, 1, 0), new XYZ(x, 1, 0) };
            var loop = CurveLoop.Create(corners.Select((p, i) => (Curve)Line.CreateBound(p, corners[(i + 1) % 4])).ToList());
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, 1);
        }

        private static (Result Result, string Output) Run(IExternalCommand command, Document doc)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            var output = new System.IO.StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(output);
            try { return (command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()), output.ToString()); }
            finally { System.Console.SetOut(console); }
        }

        // The polygon test reads the curves of the selected group; with none it shows the error in its dialog, still succeeds and draws nothing.
        [Fact]
        public void PolygonCreationTest_WithoutAGroup_ShowsTheErrorAndDrawsNothing()
        {
            var doc = new Document();

            var (result, output) = Run(new ResultingSurfaceIoC.CommandsTest.PolygonCreationTestExternalCommand(), doc);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("TaskDialog [Отладка]", output);
            Assert.Empty(new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements());
        }

        // The single test triangulates the faces of its named element; with no such element it ends in its dialog and builds nothing.
        [Fact]
        public void SingleTest_WithoutItsElement_ShowsTheErrorAndBuildsNothing()
        {
            var doc = new Document();

            var (result, output) = Run(new ResultingSurfaceIoC.CommandsTest.SingleTestCommand(), doc);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("TaskDialog [Отладка]", output);
            Assert.Empty(new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements());
        }

        // The solid surface builder takes an element's faces from these solids.
        [Fact]
        public void SolidCollector_TakesTheSolidsOfTheElement_AndOfItsInstances_NothingElse()
        {
            var doc = new Document();
            DirectShape shape;
            using (var t = new Transaction(doc))
            {
                t.Start("shape");
                shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                var inner = new GeometryElement(new GeometryObject[] { Box(5), Line.CreateBound(XYZ.Zero, XYZ.BasisX) });
                shape.SetShape(new List<GeometryObject> { Box(0), new GeometryInstance(inner) });
                t.Commit();
            }

            var solids = new ResultingSurfaceIoC.SolidCollector().GetSolids(shape);

            Assert.Equal(2, solids.Count);
            Assert.Equal(new[] { 0.5, 5.5 }, solids.Select(s => s.ComputeCentroid().X).OrderBy(x => x).Select(x => System.Math.Round(x, 6)));
        }

        // The selection session keeps the view before its group is rolled back and brings it back after.
        [Fact]
        public void ViewSnapshot_BringsBackTheKeptView_WithItsZoom()
        {
            var doc = new Document();
            var plan = doc.AddElement(new ViewPlan());
            var other = doc.AddElement(new ViewPlan());
            doc.ActiveView = plan;
            var uiDocument = new UIDocument(doc);
            uiDocument.GetOpenUIViews().Single().ZoomAndCenterRectangle(new XYZ(1, 2, 0), new XYZ(3, 4, 0));
            var snapshot = new ResultingSurfaceIoC.ViewSnapshot();

            snapshot.Handle(uiDocument);
            doc.ActiveView = other;
            uiDocument.GetOpenUIViews().Single(v => v.ViewId.Equals(plan.Id)).ZoomAndCenterRectangle(XYZ.Zero, XYZ.Zero);
            snapshot.Handle();

            Assert.Same(plan, doc.ActiveView);
            Assert.True(new XYZ(3, 4, 0).IsAlmostEqualTo(uiDocument.GetOpenUIViews().Single(v => v.ViewId.Equals(plan.Id)).GetZoomCorners()[1]));
        }

        // The tool's pick filters: listed ids, elements carrying the tool's exclusion mark and topography sub-regions are refused.
        [Fact]
        public void PickFilters_RefuseListedMarkedAndSubRegionElements_TheTopographyFilterTakesPlainSurfacesOnly()
        {
            var doc = new Document();
            var selector = new ResultingSurfaceIoC.CategoryElementSelector();
            DirectShape listed, marked, free;
            TopographySurface topo, sub;
            using (var t = new Transaction(doc))
            {
                t.Start("elements");
                listed = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                marked = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                free = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                new ResultingSurfaceIoC.SchemaEntityFilter().AttachEntity(marked);
                topo = TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(0, 10, 0) });
                var corners = new[] { new XYZ(1, 1, 0), new XYZ(2, 1, 0), new XYZ(1, 2, 0) };
                var loop = CurveLoop.Create(corners.Select((p, i) => (Curve)Line.CreateBound(p, corners[(i + 1) % 3])).ToList());
                sub = SiteSubRegion.Create(doc, new List<CurveLoop> { loop }, topo.Id).TopographySurface;
                t.Commit();
            }
            topo.Category = sub.Category = new Category(BuiltInCategory.OST_Topography);

            var pick = selector.CreateFilter(new List<ElementId> { listed.Id });
            var topographyPick = selector.CreateDefaultFilter();

            Assert.Equal(new[] { false, false, true, true, false }, new Element[] { listed, marked, free, topo, sub }.Select(pick.AllowElement));
            Assert.Equal(new[] { false, false, true, false }, new Element[] { marked, free, topo, sub }.Select(topographyPick.AllowElement));
        }

        // The application's start builds the selection session from the container, with the picker of the found elements in it.
        [Fact]
        public void Container_ResolvesTheSelectionSession_WithTheElementPicker()
        {
            var resolve = typeof(ResultingSurfaceIoC.DependencyContainer).GetMethod("Resolve", BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null)
                .MakeGenericMethod(typeof(ResultingSurfaceIoC.ISessionProvider));

            var session = resolve.Invoke(ResultingSurfaceIoC.DependencyContainer.GetInstance(), null);

            Assert.IsType<ResultingSurfaceIoC.ElementSelectionCommand>(session);
            Assert.IsType<ResultingSurfaceIoC.ElementPicker>(typeof(ResultingSurfaceIoC.ElementSelectionCommand)
                .GetField("_elementPicker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session));
        }

        // The picker lists the found elements' levels and categories; with a level unticked it keeps the elements of the ticked level and of none, of the ticked categories.
        [Fact]
        public void ElementPicker_WithALevelUnticked_KeepsTheElementsOfTheTickedLevelAndCategories()
        {
            var doc = new Document();
            Level first, second;
            DirectShape[] shapes;
            using (var t = new Transaction(doc))
            {
                t.Start("elements");
                first = Level.Create(doc, 0);
                second = Level.Create(doc, 10);
                shapes = new[] { BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_GenericModel, BuiltInCategory.OST_Walls, BuiltInCategory.OST_Walls }
                    .Select(c => DirectShape.CreateElement(doc, new ElementId(c))).ToArray();
                t.Commit();
            }
            shapes[0].LevelId = shapes[2].LevelId = first.Id;
            shapes[1].LevelId = second.Id;
            var ids = shapes.Select(s => s.Id).ToList();
            var picker = new ResultingSurfaceIoC.ElementPicker();
            picker.SetLocation(100, 200);

            var accepted = picker.Show(new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) }, ids);
            var viewModel = (ResultingSurfaceIoC.FilterCriteriaViewModel)typeof(ResultingSurfaceIoC.ElementPicker)
                .GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
            viewModel.LevelElements.Single(l => l.Id.Equals(second.Id)).IsChecked = false;

            Assert.False(accepted);
            Assert.Equal(new[] { first.Id, second.Id }, viewModel.LevelElements.Select(l => l.Id));
            Assert.Equal(2, viewModel.CategoryElements.Count);
            Assert.Equal(new[] { shapes[0].Id, shapes[2].Id, shapes[3].Id }, picker.GetSelectedIds(doc, ids));
        }

        // Ear clipping cuts an ordinary (clockwise) rectangle, whose corners turn by a quarter turn, into two triangles.
        [Fact]
        public void EarClipping_CutsARectangle_InTwoTriangles()
        {
            var corners = new List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>
            {
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, 0), new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 1, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(2, 1, 0), new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(2, 0, 0)
            };

            var triangles = new ResultingSurfaceIoC.EarClippingTriangulator(new Document()).TriangulateLines(corners);

            Assert.Equal(2, triangles.Count);
            Assert.Equal(2, triangles.Sum(t => t.Area), 6);
        }

        // A point beside a split line parallel to X goes to the side the line's own direction test gives: the line runs from its right end to its left end, so below is right.
        [Fact]
        public void LineSideClassifier_OnALineAlongX_PutsAPointBelowOnTheRight_AndAboveOnTheLeft()
        {
            var line = new ResultingSurfaceIoC.Entities.LineNS.EnvLine(new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(1, 0, 0), new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, 0));
            var classifier = new ResultingSurfaceIoC.LineSideClassifier(line) { leftNeighbor = new ResultingSurfaceIoC.EdgeNode(), rightNeighbor = new ResultingSurfaceIoC.EdgeNode() };

            Assert.Same(classifier.rightNeighbor, classifier.FindNeighborFor(new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0.5, 0, 0), new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, -1, 0)));
            Assert.Same(classifier.rightNeighbor, classifier.FindNeighborFor(new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0.5, -1, 0), null));
            Assert.Same(classifier.leftNeighbor, classifier.FindNeighborFor(new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0.5, 1, 0), null));
        }

        private static List<ResultingSurfaceIoC.Entities.LineNS.IRevitLine> Outline(params (double X, double Y)[] corners) =>
            corners.Select((c, i) => (ResultingSurfaceIoC.Entities.LineNS.IRevitLine)new ResultingSurfaceIoC.Entities.LineNS.EnvLine(
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(c.X, c.Y, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(corners[(i + 1) % corners.Length].X, corners[(i + 1) % corners.Length].Y, 0))).ToList();

        // A counter-clockwise square (the unit square of the shoelace comment) comes back turned clockwise.
        [Fact]
        public void GeometryHelpers_OrientedLines_TurnACounterClockwiseSquareClockwise()
        {
            var square = Outline((0, 0), (1, 0), (1, 1), (0, 1));

            var oriented = new ResultingSurfaceIoC.GeometryHelpers().GetOrientedLines(square).ToList();

            Assert.Equal(new[] { (0d, 0d), (0d, 1d), (1d, 1d), (1d, 0d) }, oriented.Select(l => (l.StartPoint.X, l.StartPoint.Y)));
        }

        // Two outlines whose boxes each hold lines of the other are both given back.
        [Fact]
        public void MeshLineExtractor_WithTwoInterleavedOutlines_GivesBothBack()
        {
            var first = Outline((0, 0), (5, 0), (10, 0), (10, 5), (10, 10), (5, 10), (0, 10), (0, 5));
            var second = Outline((4, 4), (9, 4), (14, 4), (14, 9), (14, 14), (9, 14), (4, 14), (4, 9));
            var extractor = new ResultingSurfaceIoC.MeshLineExtractor(new ResultingSurfaceIoC.SpatialIndexBuilder());

            var outlines = extractor.ExtractMeshLines(new Document(), new List<IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>> { first, second });

            Assert.Equal(2, outlines.Count);
        }

        // A plain right triangle with legs of 10 has no edge shorter than 0.01: each edge is measured against the corner off it.
        [Fact]
        public void SurfaceTriangle2_OfAPlainTriangle_HasNoEdgeShorterThanASmallLength()
        {
            var a = new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, 0);
            var b = new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(10, 0, 0);
            var c = new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 10, 0);
            var lines = new List<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>
            {
                new ResultingSurfaceIoC.Entities.LineNS.EnvLine(a, b),
                new ResultingSurfaceIoC.Entities.LineNS.EnvLine(b, c),
                new ResultingSurfaceIoC.Entities.LineNS.EnvLine(c, a)
            };

            var triangle = new ResultingSurfaceIoC.SurfaceTriangle2(lines, new ResultingSurfaceIoC.SequenceCounter());

            Assert.True(triangle.IsConstructed());
            Assert.False(triangle.HasEdgeShorterThan(0.01));
        }

        // A segment wholly above a flat triangle does not meet it, though its extension would pass through the triangle.
        [Fact]
        public void SurfaceTriangle_Intersect_ASegmentAboveTheTriangle_GivesNoPoint()
        {
            var triangle = new ResultingSurfaceIoC.SurfaceTriangle(new List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>
            {
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(10, 0, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 10, 0)
            });
            var above = new ResultingSurfaceIoC.Entities.LineNS.EnvLine(
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(1, 1, 1),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(1, 1, 2));

            Assert.Null(triangle.Intersect(above));
        }

        // The back slope of a line runs away from it: its outer corners lie beside the line's ends, not shifted along the line.
        [Fact]
        public void TriangleGenerator_BackSlope_RunsAwayFromTheLine()
        {
            var selection = new ResultingSurfaceIoC.SurfaceSelection(null, new ResultingSurfaceIoC.SlopeConnectionSettings(), new List<ElementId>(), ElementId.InvalidElementId, false);
            var session = new ResultingSurfaceIoC.LineLookupCache();
            session.Flush();
            var generator = new ResultingSurfaceIoC.TriangleGenerator();
            generator.SetSink(session);
            var line = new ResultingSurfaceIoC.Entities.LineNS.EnvLine(
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, -1),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(10, 0, -1));

            var backSlope = generator.GenerateTriangles(line, selection)
                .Where(t => t.Type == ResultingSurfaceIoC.TriType.BackwardSlope).SelectMany(t => t.Points).ToList();

            Assert.NotEmpty(backSlope);
            Assert.All(backSlope, p => Assert.True(System.Math.Abs(p.X) < 1e-9 || System.Math.Abs(p.X - 10) < 1e-9));
        }

        private sealed class ThrowingJob : ResultingSurfaceIoC.INamed
        {
            public int Runs;
            public string Name => "job";
            public ResultingSurfaceIoC.StatusMessage Execute() { Runs++; throw new System.InvalidOperationException("failed"); }
        }

        // A throwing job runs once and comes back as a failed message, so the batch goes on with the next job.
        [Fact]
        public void ExportBatchRunner_AThrowingJob_RunsOnce_AndBecomesAFailedMessage()
        {
            var job = new ThrowingJob();
            var runItem = typeof(ResultingSurfaceIoC.ExportBatchRunner).GetMethod("RunItem", BindingFlags.NonPublic | BindingFlags.Instance);

            var message = (ResultingSurfaceIoC.StatusMessage)runItem.Invoke(new ResultingSurfaceIoC.ExportBatchRunner(null), new object[] { job });

            Assert.Equal(1, job.Runs);
            Assert.Equal(ResultingSurfaceIoC.ClauseResult.NotSucceed, message.GetLevel());
        }

        // Points nearer than the minimum line length to the last kept one are skipped, and the loop goes on after the point that is kept.
        [Fact]
        public void SurfaceLoop_SkipsNearDuplicatePoints_AndKeepsTheCornerOrder()
        {
            var minimum = ResultingSurfaceIoC.Services.Common.GlobalTolerance.MinLineLength;
            ResultingSurfaceIoC.Services.Common.GlobalTolerance.MinLineLength = 0.01;
            try
            {
                var face = new ResultingSurfaceIoC.SurfaceLoop(Outline((0, 0), (0.005, 0), (0.009, 0), (10, 0), (10, 10), (0, 10)));

                Assert.Equal(new[] { (0d, 0d), (10d, 0d), (10d, 10d), (0d, 10d) }, face.GetLoops().Single().Select(l => (l.StartPoint.X, l.StartPoint.Y)));
            }
            finally { ResultingSurfaceIoC.Services.Common.GlobalTolerance.MinLineLength = minimum; }
        }

        // The lines are taken into the plane's own frame with their points: a square away from the origin starts at the frame's origin.
        [Fact]
        public void RevitTriangulator_TakesTheLinesIntoTheFrameOfTheirPoints()
        {
            var getTriangles = typeof(ResultingSurfaceIoC.RevitTriangulator).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(m => m.Name == "GetTriangles" && m.GetParameters().Length == 7);
            var arguments = new object[] { Outline((5, 5), (15, 5), (15, 15), (5, 15)), null, null, null, ResultingSurfaceIoC.TriangulationMode.GroupOfTriangles, false, false };

            getTriangles.Invoke(new ResultingSurfaceIoC.RevitTriangulator(new ResultingSurfaceIoC.PointProximityIndex()), arguments);

            Assert.Equal(new[] { (0d, 0d), (10d, 0d), (10d, 10d), (0d, 10d) },
                ((IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>)arguments[1]).Select(l => (System.Math.Round(l.StartPoint.X, 9), System.Math.Round(l.StartPoint.Y, 9))));
        }

        // A small triangle inside a larger one, taken after it, falls in the larger one's group.
        [Fact]
        public void TriangleGrouper_PutsASmallTriangleInsideALargerOne_InItsGroup()
        {
            var large = new ResultingSurfaceIoC.SurfaceTriangle(new List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>
            {
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 0, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(10, 0, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(0, 10, 0)
            });
            var small = new ResultingSurfaceIoC.SurfaceTriangle(new List<ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint>
            {
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(1, 1, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(2, 1, 0),
                new ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint(1, 2, 0)
            });

            var groups = new ResultingSurfaceIoC.TriangleGrouper(new ResultingSurfaceIoC.SpatialIndexBuilder()).GroupConnected(new List<ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces.ITriangle> { large, small });

            Assert.Equal(2, groups.Single().Count);
        }

        // A 10 by 10 square widened by 1 keeps every point of its outline: the ends of the four sides and nine more on each rounded corner.
        [Fact]
        public void RevitLineOffsetter_WidenedSquare_KeepsEveryPointOfItsRoundedOutline()
        {
            var offsetter = new ResultingSurfaceIoC.RevitLineOffsetter(new ResultingSurfaceIoC.MeshLineExtractor(new ResultingSurfaceIoC.SpatialIndexBuilder()), new ResultingSurfaceIoC.PointProximityIndex(), new ResultingSurfaceIoC.SpatialIndexBuilder());

            var outlines = offsetter.SubdivideGroups(new Document(), new List<IList<ResultingSurfaceIoC.Entities.LineNS.IRevitLine>> { Outline((0, 0), (10, 0), (10, 10), (0, 10)) }, 1);

            Assert.Equal(44, outlines.Single().Count);
        }

        // A 2026 host whose build string has the date-and-time form passes both version gates.
        [Fact]
        public void VersionGate_OpensOnA2026HostWithADateBuild()
        {
            var gate = new ResultingSurfaceIoC.RevitVersionGate();
            gate.Run(new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2026", VersionBuild = "20250306_1515(x64)" }));
            Assert.True(gate.Run());
            Assert.True(gate.IsAvailable());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ShapeByTopography;
using ShapeByTopography.Entitites.StructuralLayerLiftMessageNS;
using GetOverlappingTopographyTriangles;
using prjShapeProgress;
using ShapeByTopography.Entitites.SplitLinesDefinerNS;
using ShapeByTopography.Entitites.VersionCheckerNS;
using telreDex;
using Xunit;

namespace EnvLoader.Tests
{
    public class ShapeByTopographyTests
    {
        private static readonly FailureDefinitionId LiftWarning = new FailureDefinitionId(new Guid("B3DDBE2A-399C-4BE4-A35C-C5F698237A11"));

        // The loader starts the application once; the host refuses a second registration of the warning.
        private static readonly Lazy<Result> Started = new Lazy<Result>(() =>
            new ExternalApp().OnStartup(new UIControlledApplication(new ControlledApplication())));

        [Fact]
        public void OnStartup_RegistersTheStructuralLayerWarning()
        {
            Assert.Equal(Result.Succeeded, Started.Value);
            FailureDefinition warning = Autodesk.Revit.ApplicationServices.Application.GetFailureDefinitionRegistry().FindFailureDefinition(LiftWarning);
            Assert.Equal(FailureSeverity.Warning, warning.Severity);
            Assert.False(string.IsNullOrWhiteSpace(warning.MessageString));
            Assert.Equal(Result.Succeeded, new ExternalApp().OnShutdown(new UIControlledApplication(new ControlledApplication())));
        }

        [Fact]
        public void Post_PostsTheWarningInItsOwnCommittedTransaction()
        {
            _ = Started.Value;
            var doc = new Document();

            new StructuralLayerLiftMessage().Post(doc);

            Assert.Equal(LiftWarning.Guid, doc.PostedFailures.Single().FailureDefinitionId.Guid);
            Assert.False(doc.IsModifiable);
        }

        private static List<Curve> Square(double size, double z = 0)
        {
            XYZ a = new XYZ(0, 0, z), b = new XYZ(size, 0, z), c = new XYZ(size, size, z), d = new XYZ(0, size, z);
            return new List<Curve> { Line.CreateBound(a, b), Line.CreateBound(b, c), Line.CreateBound(c, d), Line.CreateBound(d, a) };
        }

        // A floor 10 x 10 at Z 0 and a terrain of two triangles over (-5,-3)..(15,17) at Z = 10 + x / 10.
        private static (Document doc, Floor floor, List<Mesh> terrain) FloorOverTerrain()
        {
            var doc = new Document();
            Floor floor;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Square(10)) }, ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
            }
            XYZ P(double x, double y) => new XYZ(x, y, 10 + x / 10);
            var terrain = new Mesh(new List<XYZ> { P(-5, -3), P(15, -3), P(15, 17), P(-5, 17) }, new[] { (0, 1, 2), (0, 2, 3) });
            return (doc, floor, new List<Mesh> { terrain });
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusalWithTheDocumentUnchanged()
        {
            var doc = new Document();
            var uiapp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            var count = doc.Elements.Count();

            Assert.Equal(Result.Failed, new clShapeByTopography().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Contains("licence", message);
            Assert.Equal(count, doc.Elements.Count());
        }

        [Fact]
        public void TopoLines_GiveTheTerrainEdgesOverTheFloorAndItsTriangles()
        {
            var (doc, floor, terrain) = FloorOverTerrain();
            var triangles = new List<GetOverlappingTopographyTriangles.clTriangle>();
            var points = new List<XYZ>();
            var loops = new List<CurveLoop>();
            List<Line> lines = null;

            // The progress window is made on the tests' one UI thread (Mono's Windows Forms binds to the first thread that makes a form).
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var progress = new frmProgress())
                    lines = TopoLines.GetTopoLinesFromListOfMesh(doc, floor.Id, progress, terrain, ref triangles, ref points, ref loops, null);
            });

            // Only the diagonal edge crosses the floor; it is cut at the floor's sides.
            Line line = Assert.Single(lines);
            var ends = new[] { line.GetEndPoint(0), line.GetEndPoint(1) }.OrderBy(p => p.X).ToList();
            Assert.True(ends[0].IsAlmostEqualTo(new XYZ(0, 2, 10), 1e-6));
            Assert.True(ends[1].IsAlmostEqualTo(new XYZ(8, 10, 10.8), 1e-6));
            Assert.Equal(2, triangles.Count);
        }

        [Fact]
        public void SplitLinesDefiner_ReadsTheDrawnSplitLinesOfALinkedToposolidInHostCoordinates()
        {
            var linkDoc = new Document();
            Toposolid topo;
            using (var t = new Transaction(linkDoc, "topo"))
            {
                t.Start();
                var type = linkDoc.AddElement(new ToposolidType(1, false));
                topo = Toposolid.Create(linkDoc, new List<CurveLoop> { CurveLoop.Create(Square(10)) }, type.Id, ElementId.InvalidElementId);
                SlabShapeEditor editor = topo.GetSlabShapeEditor();
                editor.DrawSplitLine(editor.DrawPoint(new XYZ(2, 2, 0)), editor.DrawPoint(new XYZ(8, 2, 0)));
                t.Commit();
            }
            var doc = new Document();
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.CreateTranslation(new XYZ(100, 0, 0))));
            Reference reference = new Reference(topo).CreateLinkReference(link);

            Line line = Assert.Single(new SplitLinesDefiner().Define(doc, new List<Reference> { reference }));

            Assert.True(line.GetEndPoint(0).IsAlmostEqualTo(new XYZ(102, 2, 0)));
            Assert.True(line.GetEndPoint(1).IsAlmostEqualTo(new XYZ(108, 2, 0)));
        }

        [Fact]
        public void VersionChecker_AddsPointsTogetherOnlyFrom2024Update2()
        {
            bool Plural(string number, string build) =>
                new VersionChecker(new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = number, VersionBuild = build })).IsPluralAddingAvailable;

            Assert.False(Plural("2024", "24.1.0"));
            Assert.True(Plural("2024", "24.2.0"));
            Assert.True(Plural("2025", "25.0.0"));
            Assert.False(Plural("2024", "24"));
            Assert.True(Plural("2025", "20250306_1515(x64)"));
        }

        [Fact]
        public void RtreeXYZComparer_FlatKeepsOnePointOfAStackWhateverItsHeights()
        {
            var points = new List<XYZ> { new XYZ(1, 2, 0), new XYZ(1, 2, 5) };

            IList<XYZ> kept = new RtreeXYZComparer().InitialiseAndDistinct(points, 5.0 / 304.8, true);

            Assert.Same(points[0], Assert.Single(kept));
        }

        [Fact]
        public void OutsidePerimeterPointsDeleter_KeepsOnlyPointsInsideTheFloorBoundary()
        {
            var perimeter = Square(10);
            var points = new List<XYZ> { new XYZ(5, 5, 3), new XYZ(-2, 5, 3), new XYZ(5, 12, 3), new XYZ(10, 5, 3) };

            OutsidePerimeterPointsDeleter.Run(points, perimeter, 10);

            Assert.True(new XYZ(5, 5, 3).IsAlmostEqualTo(Assert.Single(points)));
        }
    }
}

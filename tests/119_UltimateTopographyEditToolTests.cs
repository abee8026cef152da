using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.GlobalNS;
using UltimateTopographyEditTool.TestCommandsNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class UltimateTopographyEditTool119Tests
    {
        private static Result Run(IExternalCommand command, Document doc)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        [Fact]
        public void ContourStructureTestCommand_CreatesTheThreePointSurface()
        {
            var doc = new Document();

            Assert.Equal(Result.Succeeded, Run(new ContourStructureTestCommand(), doc));

            var surface = new FilteredElementCollector(doc).OfClass(typeof(TopographySurface)).Cast<TopographySurface>().Single();
            Assert.Equal(3, surface.GetPoints().Count);
        }

        [Fact]
        public void SplitLineTestCommand_CreatesTheGridToposolidWithItsShapeEditorEnabled()
        {
            var doc = new Document();
            doc.AddElement(new ToposolidType());
            Level.Create(doc, 0);

            Assert.Equal(Result.Succeeded, Run(new TopoSolidTest.Command.SplitLineTestCommand(), doc));

            var toposolid = new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).Cast<Toposolid>().Single();
            Assert.True(toposolid.GetSlabShapeEditor().IsEnabled);
        }

        [Fact]
        public void SplitLineTestCommand_WithoutAToposolidType_IsRefusedByTheHost()
        {
            var doc = new Document();
            Level.Create(doc, 0);

            Assert.ThrowsAny<Exception>(() => Run(new TopoSolidTest.Command.SplitLineTestCommand(), doc));
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Toposolid)));
        }

        [Fact]
        public void ChangeSketchTestCommand_ItsFixedToposolidMissing_ShowsTheErrorAndChangesNothing()
        {
            var doc = new Document();

            Assert.Equal(Result.Succeeded, Run(new ChangeSketchTestCommand(), doc));
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(CurveElement)));
        }

        // The importer reads its points file from a hidden path, which here is its key text: a file of that name in the working folder.
        private static readonly string PointsFile = Path.GetFullPath(StringResolver.Lookup2(-1193628844));

        [Fact]
        public void SplitLineImporter_PutsTheFilesPointsIntoOneShape()
        {
            var doc = new Document();
            File.WriteAllText(PointsFile, "1 2 3\n4,5 5,25 6\r\n\n7 8 9.5\n");
            try
            {
                Assert.Equal(Result.Succeeded, Run(new SplitLineImporter(), doc));
            }
            finally
            {
                File.Delete(PointsFile);
            }

            var shape = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Cast<DirectShape>().Single();
            var points = shape.get_Geometry(new Options()).Cast<Point>().Select(p => p.Coord.ToString()).ToList();
            Assert.Equal(new[] { new XYZ(1, 2, 3), new XYZ(4.5, 5.25, 6), new XYZ(7, 8, 9.5) }.Select(p => p.ToString()), points);
        }

        [Fact]
        public void SplitLineImporter_WithoutItsFile_FailsWithTheMessageAndChangesNothing()
        {
            var doc = new Document();
            File.Delete(PointsFile);
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            var elements = doc.Elements.Count();

            Assert.Equal(Result.Failed, new SplitLineImporter().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Contains(PointsFile, message);
            Assert.Equal(elements, doc.Elements.Count());
        }

        [Fact]
        public void SlabShapeCreaseCommand_ItsFixedToposolidMissing_Fails()
        {
            Assert.Equal(Result.Failed, Run(new SlabShapeCreaseCommand(), new Document()));
        }
    }
}

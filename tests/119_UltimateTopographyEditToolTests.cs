using System;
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

        [Fact]
        public void SlabShapeCreaseCommand_ItsFixedToposolidMissing_Throws()
        {
            Assert.Throws<NullReferenceException>(() => Run(new SlabShapeCreaseCommand(), new Document()));
        }
    }
}

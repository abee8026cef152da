using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using RangeLegend.Views.RangeLegendWin.VM;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Colour analysis services")] // the shapes read the analysis journal, a single instance of the analysis container
    public class DirectShapeElementTests
    {
        private const string NotFound = "Исходный элемент не найден или не является прямоугольником.";

        private static readonly string NewLine = System.Environment.NewLine;

        private static TopographySurface Surface(Document doc, double area, string comment)
        {
            var surface = doc.AddElement(new TopographySurface());
            surface.AddParameter(new Parameter(new InternalDefinition("Area", BuiltInParameter.HOST_AREA_COMPUTED), StorageType.Double)).Set(area);
            surface.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String)).Set(comment);
            return surface;
        }

        // The shapes as the legend command reads them: from the records the analysis stored, through the journal.
        private static List<DirectShapeElement> Shapes(Document doc, string linkUniqueId, params AnalysisRecord[] records)
        {
            StandInColorAnalysis.Store(doc, records);
            IoCContainer.ResolveMain<IAnalysisRecordsJournal>().InitFromDocument(doc);
            return records.Select(r => new DirectShapeElement(doc.GetElement(r.ColorAnalyseElementUniqueId), r.AnalysType, r.ElementUniqueId, linkUniqueId)).ToList();
        }

        [Fact]
        public void SecondRow_NamesTheSourceAndItsComment_WarnsWhenItsAreaChangedByMoreThanOnePercent_AndTellsOfALostSource()
        {
            var doc = new Document();
            var surface = Surface(doc, 100, "North slope");

            var shapes = Shapes(doc, string.Empty, StandInColorAnalysis.Analysis(doc, surface, 100.5), StandInColorAnalysis.Analysis(doc, surface, 98.5), StandInColorAnalysis.Analysis(doc, null, 100));

            string source = $"Id исходного элемента: {surface.Id}{NewLine}North slope";
            Assert.Equal(source, shapes[0].SecondRow);
            Assert.Equal($"{source}{NewLine}{NewLine}Площадь исходного элемента была изменена;", shapes[1].SecondRow);
            Assert.Equal(NotFound, shapes[2].SecondRow);
        }

        [Fact]
        public void SecondRow_OfALinkedSource_NamesTheLinkAndTheElementInIt_AndALostLinkAsNotFound()
        {
            var doc = new Document();
            var linked = new Document();
            var surface = Surface(linked, 100, string.Empty);
            var link = doc.AddElement(new RevitLinkInstance(linked, Transform.Identity));

            var inLink = Shapes(doc, link.UniqueId, StandInColorAnalysis.Analysis(doc, surface, 100)).Single();
            var lostLink = new DirectShapeElement(doc.GetElement(inLink.CurrentId), inLink.AnalysType, surface.UniqueId, "no such link");

            Assert.Equal($"Id исходного RevitLink элемента: {link.Id}, {surface.Id}", inLink.SecondRow);
            Assert.Equal(NotFound, lostLink.SecondRow);
        }

        [Fact]
        public void View_ShowsTheShapeAloneThere_EvenWhenTheShapeOrItsWorksetWasHidden()
        {
            var doc = new Document();
            var surface = Surface(doc, 100, string.Empty);
            var item = Shapes(doc, string.Empty, StandInColorAnalysis.Analysis(doc, surface, 100)).Single();
            var shape = doc.GetElement(item.CurrentId);
            shape.WorksetId = new WorksetId(5);
            var view = doc.AddElement(new View3D());
            view.HideElements(new List<ElementId> { shape.Id });
            view.SetWorksetVisibility(shape.WorksetId, WorksetVisibility.Hidden);

            item.View = view;

            Assert.False(shape.IsHidden(view));
            Assert.True(view.IsWorksetVisible(shape.WorksetId));
            Assert.True(surface.IsHidden(view));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenriTro.Refactoring.Earth;
using FenriTro.Refactoring.LineStyle;
using FenriTro.Refactoring.Links;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // the region-type factory and the parameter setter keep their document in static fields
    public class RefactoringTests
    {
        [Fact]
        public void FilledRegionCreator_FillsTheFrameWithATypeOfTheFoundationMaterial_AndItsLineStyle()
        {
            var (doc, view) = Project();
            var concrete = NewMaterial(doc, "Concrete", ElementId.InvalidElementId);
            var foundationType = doc.AddElement(new WallFoundationType());
            foundationType.AddParameter(new Parameter(new InternalDefinition("Material", BuiltInParameter.MATERIAL_ID_PARAM), StorageType.ElementId)).Set(concrete.Id);
            var frame = Square(3).ToList();
            ElementId id;
            using (var t = new Transaction(doc))
            {
                t.Start();
                id = FilledRegionCreator.CreateFilledRegion(new UIDocument(doc), view, frame, false, foundationType);
                t.Commit();
            }

            var region = (FilledRegion)doc.GetElement(id);
            Assert.Equal("Concrete", doc.GetElement(region.GetTypeId()).Name);
            Assert.Equal(12, region.GetBoundaries().Single().Sum(c => c.Length), 6);
            Assert.Equal("colorLightThickness1", doc.GetElement(region.LineStyleId).Name);
        }

        [Fact]
        public void FindOrCreateLineStyle_MakesTheLineSubcategoryOnce()
        {
            var doc = new Document();
            GraphicsStyle first, second;
            using (var t = new Transaction(doc))
            {
                t.Start();
                first = LineStyleService.FindOrCreateLineStyle(doc, new Color(255, 0, 0), "Earth");
                second = LineStyleService.FindOrCreateLineStyle(doc, new Color(0, 0, 255), "Earth");
                t.Commit();
            }

            Assert.Equal(first.Id, second.Id);
            var style = first.GraphicsStyleCategory;
            Assert.Equal(5, style.GetLineWeight(GraphicsStyleType.Projection));
            Assert.Equal(255, style.LineColor.Red);
        }

        [Fact]
        public void UpdateMaxZForPoints_TakesTheHighestLinkedGround_AndNeverLowersTheOwn()
        {
            var main = new List<EarthPoint> { new EarthPoint(new XYZ(0, 0, 10), true), new EarthPoint(new XYZ(1, 0, 0), false), new EarthPoint(new XYZ(2, 0, 9), true) };
            var collector = new EarthPointCollector(main, 2);
            collector.AdditionalLinksPoints[0].AddRange(new[] { new EarthPoint(new XYZ(0, 0, 12), true), new EarthPoint(new XYZ(1, 0, 3), true), new EarthPoint(new XYZ(2, 0, 4), true) });
            collector.AdditionalLinksPoints[1].AddRange(new[] { new EarthPoint(new XYZ(0, 0, 11), true), new EarthPoint(new XYZ(1, 0, 5), false), new EarthPoint(new XYZ(2, 0, 20), false) });

            collector.UpdateMaxZForPoints();

            Assert.Equal(new[] { 12.0, 3.0, 9.0 }, main.Select(p => p.Point.Z));
            Assert.All(main, p => Assert.True(p.OnEarth));
        }
    }
}

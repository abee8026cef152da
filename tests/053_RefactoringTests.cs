using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenriTro.Refactoring.Earth;
using FenriTro.Refactoring.LineStyle;
using FenriTro.Refactoring.Links;
using FenriTro.Refactoring.Points;
using FilledRegionMy_2024;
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
        public void CleanView_DeletesWhatTheViewOwns_AndKeepsTheModelElementsItShows()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewSection());
            var wall = doc.AddElement(new Element { Category = new Category(BuiltInCategory.OST_Walls) });
            var line = doc.AddElement(new Element { Category = new Category(BuiltInCategory.OST_Lines), OwnerViewId = view.Id, Pinned = true });

            FenriTro.Refactoring.SmallFunction.CommonUtils.CleanView(doc, view);

            Assert.NotNull(doc.GetElement(wall.Id));
            Assert.Null(doc.GetElement(line.Id));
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
            [Fact]
        public void GetPointsOnElementsNearWalls_DropsEachPointOntoTheTopOfTheElements_AndKeepsAMissFlaggedOffTheGround()
        {
            var (doc, _) = Project();
            var floor = NewFloor(doc, "Slab", NewMaterial(doc, "Concrete", ElementId.InvalidElementId));
            var view3D = doc.AddElement(new View3D());

            var points = GetPointsOnElementsNearWalls.Run(new List<ElementId> { floor.Id }, view3D, 20,
                new List<XYZ> { new XYZ(2, 3, 0), new XYZ(30, 30, 5) }, new List<ElementsInLink>(), new VisibilityForLinks(true, false, true, false, false, false, false));

            Assert.True(points[0].OnEarth);
            Assert.Equal(floor.get_BoundingBox(view3D).Max.Z, points[0].Point.Z, 6);
            Assert.Equal(2, points[0].Point.X, 6);
            Assert.False(points[1].OnEarth);
            Assert.Equal(5, points[1].Point.Z);
        }

        [Fact]
        public void GetLevelElevationNewForCheck_ReadsALevelById_AndTakesSeaLevelOrTextForZero()
        {
            var doc = new Document();
            var level = doc.AddElement(new Level { Name = "L2", Elevation = 12.5 });

            Assert.Equal(12.5, ElevationBaseBL.GetLevelElevationNewForCheck(doc, level.Id.IntegerValue.ToString()));
            Assert.Equal(0, ElevationBaseBL.GetLevelElevationNewForCheck(doc, ParamStrings_2024.ElBaseElBase_MeterOverSeaLevelEa));
            Assert.Equal(0, ElevationBaseBL.GetLevelElevationNewForCheck(doc, "TOP_OF_DESIGNED_WALL"));
        }
    }
}

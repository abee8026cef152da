using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WallCastCreator;
using WallCastCreator.Common;
using Xunit;

namespace EnvLoader.Tests
{
    public class CommonTests
    {
        private static Wall AddWall(Document doc, double height)
        {
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            return doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, null, height));
        }

        [Fact]
        public void WallProfileCreator_TracesTheWallsBottomAndTop_WithSidesHalfThePaddingAway()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(new XYZ(1, 0, 0), new XYZ(11, 0, 0)), type, null, 10));

            var profile = new WallProfileCreator(new List<Wall> { wall });

            Assert.NotEmpty(profile.BottomLocationProfile);
            Assert.All(profile.BottomLocationProfile, p => Assert.Equal(0, p.Z, 6));
            Assert.All(profile.TopLocationProfile, p => Assert.Equal(10, p.Z, 6));
            Assert.Equal(1, profile.BottomLocationProfile.Min(p => p.X), 6);
            Assert.Equal(11, profile.BottomLocationProfile.Max(p => p.X), 6);
            Assert.Equal(profile.BottomLocationProfile.Count, profile.LeftBottomProfile.Count);
            Assert.All(profile.LeftBottomProfile.Concat(profile.RightBottomProfile), p => Assert.Equal((0.66 + 0.1) / 2, Math.Abs(p.Y), 6));
        }

        [Fact]
        public void WallProfileBuilder_OnFourWallsClosingARectangle_GroupsEachStraightWall()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 6, 0), new XYZ(0, 6, 0) };
            var walls = corners.Select((c, i) => doc.AddElement(new Wall(Line.CreateBound(c, corners[(i + 1) % 4]), type, null, 10))).ToList();

            var builder = new WallProfileBuilder(walls);

            Assert.Equal(4, builder.Groups.Count);
        }

        [Fact]
        public void DistinctPointsByDistance_KeepsTheEdgePointOfACloseNeighbourPair_AndTheEarlierOfTwoInnerOnes()
        {
            var points = new List<(bool, XYZ)> { (false, new XYZ(1, 0, 0)), (true, new XYZ(1.001, 0, 0)), (false, new XYZ(5, 0, 0)), (false, new XYZ(5.001, 0, 0)) };

            var kept = WallProfileCreator.DistinctPointsByDistance(points, 0.01);

            Assert.Equal(new[] { (true, 1.001), (false, 5.0) }, kept.Select(p => (p.IsEdge, p.xyz.X)).ToArray());
        }

        [Fact]
        public void WallCastCreatorApplication_WithoutItsHiddenUpdaterIds_FailsToStart_AndShutsDown()
        {
            var app = new WallCastCreatorApplication();
            var uiApp = new UIControlledApplication { ActiveAddInId = new AddInId(Guid.NewGuid()) };

            Assert.Equal(Result.Failed, app.OnStartup(uiApp));
            Assert.NotNull(WallEditEventHandler.ExternalEvent);
            Assert.DoesNotContain(UpdaterRegistrar.RegisteredUpdaters, u => u.GetUpdaterId().AddInId.GetGUID() == uiApp.ActiveAddInId.GetGUID());
            Assert.Equal(Result.Succeeded, app.OnShutdown(uiApp));
        }

        [Fact]
        public void ParameterUpdater_RegistersDisabled_ListensWhenStarted_AndUnregistersOnShutdown()
        {
            var uiApp = new UIControlledApplication();
            var updater = new ParameterUpdater(uiApp, ChangePriority.Views, "walls", Guid.NewGuid(), null,
                new ElementClassFilter(typeof(Wall)), Element.GetChangeTypeAny(), new List<BuiltInParameter> { BuiltInParameter.WALL_BASE_OFFSET });
            var id = UpdaterRegistrar.RegisteredUpdaters.Last().GetUpdaterId();

            Assert.True(UpdaterRegistry.IsUpdaterRegistered(id));
            Assert.Single(UpdaterRegistry.GetTriggers(id));
            Assert.False(UpdaterRegistry.IsUpdaterEnabled(id));
            updater.StartListening();
            Assert.True(UpdaterRegistry.IsUpdaterEnabled(id));
            updater.Shutdown();
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(id));
        }

        [Fact]
        public void ElementUpdater_RunsItsActionWithTheChangedWalls()
        {
            var doc = new Document();
            var wall = AddWall(doc, 10);
            ICollection<ElementId> seen = null;
            var updater = new ElementUpdater(new UIControlledApplication(), Guid.NewGuid(), ChangePriority.Views, data => seen = data.GetModifiedElementIds(), "walls");

            updater.Execute(new UpdaterData(doc, null, new List<ElementId> { wall.Id }, null));

            Assert.Equal(new[] { wall.Id }, seen);
        }

        [Fact]
        public void ObjectDiffer_ReportsTheChangedBaseOffset_AndNothingWithoutABaseline()
        {
            var doc = new Document();
            var wall = AddWall(doc, 10);
            var before = Snapshot(wall);
            wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(2.0);
            var after = Snapshot(wall);

            var changes = new ObjectDiffer { IgnoredTypes = new List<Type> { typeof(double?) } }.CompareObjects(before, after);

            Assert.Equal(new[] { new ElementId(BuiltInParameter.WALL_BASE_OFFSET).ToString() }, changes.Keys.ToArray());
            Assert.Empty(new ObjectDiffer().CompareObjects(null, after));
            Assert.True(after.ld(before));
        }

        private static LevelParameterExport.ElementExportInfo Snapshot(Wall wall)
        {
            var info = new LevelParameterExport.ElementExportInfo(wall);
            info.ParameterValues.Add(new LevelParameterExport.ParameterValueInfo(wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET), BuiltInParameter.WALL_BASE_OFFSET));
            return info;
        }

        [Fact]
        public void WallSolidBuilder_NormalizeCurve_TurnsAnArcIntoTheFullCircle_OpenOppositeItsMidpoint()
        {
            var doc = new Document();
            var builder = new WallSolidBuilder(WallCastCreator.Data.WallChangeType.Start, AddWall(doc, 10));
            var arc = Arc.Create(new XYZ(1, 0, 2), new XYZ(-1, 0, 2), new XYZ(0, 1, 2));

            var circle = (Arc)builder.NormalizeCurve(arc);

            Assert.Equal(1, circle.Radius, 6);
            Assert.Equal(2 * Math.PI - 0.002, circle.Length, 6);
            Assert.True(circle.GetEndPoint(0).DistanceTo(new XYZ(0, -1, 0)) < 0.002);
            Assert.True(circle.GetEndPoint(1).DistanceTo(new XYZ(0, -1, 0)) < 0.002);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteRailing.Command;
using PasteRailing.Common.Comparers;
using PasteRailing.Common.UnitConverterNS;
using PasteRailing.MainLogic;
using PasteRailing.Messages;
using PasteRailing.Storages;
using PasteRailing.StorageSubstituteManagerNS;
using Xunit;

namespace EnvLoader.Tests
{
    public class PasteRailingTests
    {
        private static Document Project(out RailingType railingType)
        {
            var doc = new Document();
            railingType = doc.AddElement(new RailingType { Name = "900 mm" });
            doc.SetDefaultElementTypeId(ElementTypeGroup.StairsRailingType, railingType.Id);
            return doc;
        }

        // A wall 3 ft high and 0.5 ft wide on its location line.
        private static Wall Wall(Document doc, XYZ start, XYZ end) =>
            doc.AddElement(new Wall(Line.CreateBound(start, end), doc.AddElement(new WallType { Width = 0.5 }), null, 3));

        private static void Join(Wall first, int firstEnd, Wall second, int secondEnd)
        {
            var atFirst = new ElementArray();
            atFirst.Append(second);
            ((LocationCurve)first.Location).set_ElementsAtJoin(firstEnd, atFirst);
            var atSecond = new ElementArray();
            atSecond.Append(first);
            ((LocationCurve)second.Location).set_ElementsAtJoin(secondEnd, atSecond);
        }

        private static WallRailingOptions Options(Document doc, RailingType type, double offsetEnd, bool join) =>
            new WallRailingOptions(0.25, offsetEnd, join) { Document = doc, RailingTypeUniqueId = type.UniqueId };

        private static RailingBuilder Build(Document doc, WallRailingOptions options, params Wall[] walls)
        {
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Railings");
                var builder = new RailingBuilder(walls.ToList(), options);
                transaction.Commit();
                return builder;
            }
        }

        [Fact]
        public void Application_StartupRegistersItsSixUpdatersAndTheDetachWarning_ShutdownTakesThemOff()
        {
            var uiApp = new UIControlledApplication();
            var before = UpdaterRegistry.GetRegisteredUpdaters();
            var app = new PasteRailing.ExtApp.ExternalApplication();

            Assert.Equal(Result.Succeeded, app.OnStartup(uiApp));
            var ours = UpdaterRegistry.GetRegisteredUpdaters().Except(before).ToList();
            Assert.Equal(new[] { "DisactivateUpdater", "InvalidRailingUpdater", "RailingChangeTypeUpdater", "RailingDetachUpdater", "RailingGeometryChangeUpdater", "RailingWallGeometryChangeUpdater" },
                ours.Select(u => u.GetType().Name).OrderBy(n => n));
            Assert.All(ours, u => Assert.Single(UpdaterRegistry.GetTriggers(u.GetUpdaterId())));
            Assert.Equal(1, uiApp.ControlledApplication.SubscriberCount("FailuresProcessing"));

            Assert.Equal(Result.Succeeded, app.OnShutdown(uiApp));
            Assert.Equal(before.Count, UpdaterRegistry.GetRegisteredUpdaters().Count);
            Assert.Equal(0, uiApp.ControlledApplication.SubscriberCount("FailuresProcessing"));
        }

        // The command's entry for callers with their own transaction and options (the wall tools): it places the
        // railings, then records them in the railing journal, whose schema id is a hidden string (its key here), so it
        // ends there.
        [Fact]
        public void Command_PlacesTheRailingOnTheWalls_ThenEndsAtTheJournalsHiddenSchemaId()
        {
            var doc = Project(out var type);
            var wall = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Railings");
                Assert.Throws<TypeInitializationException>(() =>
                    new TestCommand().MainCommand(doc, new List<ElementId> { wall.Id }, Options(doc, type, 0, false)));
                var railing = Assert.Single(doc.Elements.OfType<Railing>());
                Assert.Equal(wall.Id, railing.HostId);
            }
        }

        [Fact]
        public void Builder_OneRailingPerWall_TrimmedByTheEndOffsetAtBothEnds_AtThePathOffset()
        {
            var doc = Project(out var type);
            var wall = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));

            var builder = Build(doc, Options(doc, type, 1, false), wall);

            var (railing, _, hosts) = Assert.Single(builder.createdRailings);
            var path = Assert.Single(railing.GetPath());
            Assert.True(path.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1, 0, 0), 1e-6));
            Assert.True(path.GetEndPoint(1).IsAlmostEqualTo(new XYZ(9, 0, 0), 1e-6));
            Assert.Equal(0.25, railing.get_Parameter(BuiltInParameter.STAIRS_RAILING_PLACEMENT_OFFSET).AsDouble());
            Assert.Equal(type.Id, railing.GetTypeId());
            Assert.Equal(new[] { wall.Id.IntegerValue }, hosts.Select(h => (int)h));
            Assert.Empty(builder.failedWallIds);
        }

        // Two walls joined at a corner make one railing in joined mode: the end offset trims the free ends only, and the
        // longer wall hosts it.
        [Fact]
        public void Builder_JoinedWalls_OneRailingAroundTheCorner_FreeEndsTrimmed_HostedByTheLongerWall()
        {
            var doc = Project(out var type);
            var first = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));
            var second = Wall(doc, new XYZ(10, 0, 0), new XYZ(10, 6, 0));
            Join(first, 1, second, 0);

            var builder = Build(doc, Options(doc, type, 1, true), first, second);

            var railing = Assert.Single(builder.createdRailings).Item1;
            var path = railing.GetPath();
            Assert.Equal(2, path.Count);
            Assert.Equal(14, path.Sum(c => c.Length), 6);
            Assert.True(path[0].GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0), 1e-6));
            Assert.Equal(first.Id, railing.HostId);
        }

        [Fact]
        public void Builder_WallShorterThanBothEndOffsets_GetsNoRailing_AndIsReportedUnhosted()
        {
            var doc = Project(out var type);
            var wall = Wall(doc, XYZ.Zero, new XYZ(1.5, 0, 0));

            var builder = Build(doc, Options(doc, type, 1, false), wall);

            Assert.Empty(builder.createdRailings);
            Assert.Equal(new[] { wall.Id }, builder.unhostedIds);
        }

        // Fragment ends meet within 0.001 ft in plan and within the alignment tolerance (1 cm) in height.
        [Fact]
        public void Fragment_EndsMeetWithinAMillimetreInPlan_AndOneCentimetreInHeight()
        {
            var line = Line.CreateBound(XYZ.Zero, new XYZ(5, 0, 0));
            var fragment = new Fragment(1, (new XYZ(0, 0, 3), new XYZ(5, 0, 3), line, true));

            Assert.Equal(1, fragment.isJoint(new XYZ(5.0005, 0, 3.03)));
            Assert.Equal(-1, fragment.isJoint(new XYZ(5.002, 0, 3)));
            Assert.Equal(-1, fragment.isJoint(new XYZ(5, 0, 3.04)));

            var other = new Fragment(2, (new XYZ(5, 0, 3.02), new XYZ(5, 4, 3), Line.CreateBound(new XYZ(5, 0, 0), new XYZ(5, 4, 0)), true));
            var sameWall = new Fragment(1, (new XYZ(5, 0, 3), new XYZ(9, 0, 3), Line.CreateBound(new XYZ(5, 0, 0), new XYZ(9, 0, 0)), true));
            fragment.FindJoins(new List<Fragment> { fragment, other, sameWall });
            Assert.Empty(fragment.join0);
            Assert.Equal(new[] { other }, fragment.join1);
        }

        [Fact]
        public void Options_EqualIgnoresDeleteExisting_AndTheComparerNeverMatchesNull()
        {
            var a = new WallRailingOptions(0.5, 1, true, false) { RailingTypeUniqueId = "type" };
            var b = new WallRailingOptions(0.500001, 1, true, true) { RailingTypeUniqueId = "type" };

            Assert.True(a.Equal(b));
            Assert.False(a.Equal(new WallRailingOptions(0.5, 1, false) { RailingTypeUniqueId = "type" }));
            Assert.False(a.Equal(new WallRailingOptions(0.5, 1, true) { RailingTypeUniqueId = "other" }));
            Assert.False(new OptionsComparer().Equals(null, null));
            Assert.Single(new[] { a, b }.Distinct(new OptionsComparer()));
        }

        [Fact]
        public void OptionsStorage_WithNothingSaved_GivesTheDefaults_ThenReadsBackWhatWasSaved()
        {
            var doc = Project(out var type);
            var other = doc.AddElement(new RailingType { Name = "1100 mm" });

            WallRailingOptions defaults = OptionsStorageV2.Get(doc);
            Assert.Equal(type.UniqueId, defaults.RailingTypeUniqueId);
            Assert.True(defaults.DeleteExisting);
            Assert.False(defaults.JoinRailing);

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Options");
                OptionsStorageV2.Save(new WallRailingOptions(0.5, 2, true) { Document = doc, RailingTypeUniqueId = other.UniqueId });
                transaction.Commit();
            }

            WallRailingOptions saved = OptionsStorageV2.Get(doc);
            Assert.Equal((0.5, 2.0, true, false, other.UniqueId), (saved.OffsetPath, saved.OffsetEnd, saved.JoinRailing, saved.DeleteExisting, saved.RailingTypeUniqueId));
            Assert.Same(doc, saved.Document);
        }

        [Fact]
        public void IdentityStorage_AddKeepsTheOrderAndDropsRepeats_RemoveEmptiesTheListAndDropsTheTag()
        {
            var doc = Project(out _);
            var wall = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));
            Assert.Empty(RailingIdentityStorageV2.Get(wall));

            RailingIdentityStorageV2.Add(wall, new[] { "a", "b" });
            RailingIdentityStorageV2.Add(wall, new[] { "b", "c" });
            Assert.Equal(new[] { "a", "b", "c" }, RailingIdentityStorageV2.Get(wall));

            RailingIdentityStorageV2.Remove(new List<Element> { wall });
            Assert.Empty(RailingIdentityStorageV2.Get(wall));
            Assert.False(RailingIdentityStorageV2.IsRailingWallPluginElement(wall));
        }

        // The plug-in that the storage manager finds: options saved in the older schema (104's) move to the current
        // storage, and the old entity goes.
        [Fact]
        public void StorageSubstitution_MovesTheOlderOptionsToTheCurrentStorage()
        {
            var doc = Project(out var type);
            var oldSchema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(new Guid(PasteRailing.Storages.Obsolete.OptionsStorage.Guid))
                ?? PasteRailing.Storages.Obsolete.OptionsStorage.CreateSchema();
            var manager = new StorageSubstituteManager();
            Assert.False(manager.DoObsoleteStoragesExist(doc));

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Old options");
                var old = new Autodesk.Revit.DB.ExtensibleStorage.Entity(oldSchema);
                old.Set("railingTypeUniqueId", type.Id.IntegerValue);
                old.Set("offsetEnd", 2.0, DisplayUnitType.DUT_DECIMAL_FEET);
                old.Set("offsetPath", 0.5, DisplayUnitType.DUT_DECIMAL_FEET);
                old.Set("joinRailing", true);
                old.Set("deleteExisting", false);
                Autodesk.Revit.DB.ExtensibleStorage.DataStorage.Create(doc).SetEntity(old);
                Assert.True(manager.DoObsoleteStoragesExist(doc));

                manager.SubstituteObsoleteStoragesWithNewOnes(doc);
                transaction.Commit();
            }

            Assert.False(manager.DoObsoleteStoragesExist(doc));
            WallRailingOptions moved = OptionsStorageV2.Get(doc);
            Assert.Equal((0.5, 2.0, true, type.UniqueId), (moved.OffsetPath, moved.OffsetEnd, moved.JoinRailing, moved.RailingTypeUniqueId));
        }

        // The options kept on a railing: the offsets and join choice it was placed with, and its type as it is now.
        [Fact]
        public void RailingOptionsStorage_ReadsBackTheOffsetsAndTheRailingsCurrentType()
        {
            var doc = Project(out var type);
            var railing = doc.AddElement(new Railing { TypeId = type.Id });
            Assert.Null(RailingOptionsStorage.Get(railing));

            RailingOptionsStorage.Set(railing, new WallRailingOptions(0.5, 2, true) { RailingTypeUniqueId = "old" });

            var options = RailingOptionsStorage.Get(railing);
            Assert.Equal((0.5, 2.0, true, type.UniqueId), (options.OffsetPath, options.OffsetEnd, options.JoinRailing, options.RailingTypeUniqueId));
        }

        // The window's offset boxes: text in the project's units, read back in feet; text that is no length is refused.
        [Fact]
        public void UnitConverter_FormatsAndParsesInTheProjectsUnits()
        {
            var doc = new Document();
            doc.GetUnits().SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Millimeters, 1));
            UnitConverter.Initialise(doc);

            Assert.True(UnitConverter.TryParse(UnitConverter.Format(1, MyUnits.Length), MyUnits.Length, out double value));
            Assert.Equal(305 / 304.8, value, 9);
            Assert.False(UnitConverter.TryParse("abc", MyUnits.Length, out _));
            Assert.Equal("abc", UnitConverter.ResetValue("abc", MyUnits.Length));
        }

        // The detach prompt defaults to No; with no box ticked the answer is asked again next time.
        [Fact]
        public void DetachMessage_AnswersItsDefaultNo()
        {
            Assert.False(DetachRailingMessage.ShowDeleteMessage());
            Assert.False(DetachRailingMessage.ShowDeleteMessage());
        }
    }
}

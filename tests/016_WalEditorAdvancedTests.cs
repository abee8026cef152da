using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Commands;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.FamilyWork.InterfaceCreateAndLoad;
using WalEditorAdvanced.OldInstancesWork;
using WalEditorAdvanced.Sequence;
using WalEditorAdvanced.ParameterWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.IoC;
using WalEditorAdvanced.LineWall;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;
using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;
using WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;
using WalEditorAdvanced.General;
using WalEditorAdvancedData;
using WalEditorAdvancedServices;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event
    public class WalEditorAdvancedTests
    {
        private static FamilyInstance Instance(Document doc) => doc.AddElement(new FamilyInstance { Name = "Wall cast" });

        [Fact]
        public void ExternalApplication_StartupRegistersItsFourUpdaters_ShutdownUnregistersThem()
        {
            var uiApp = new UIControlledApplication();
            var before = UpdaterRegistry.GetRegisteredUpdaters();
            // As the loader sets it when its file list doesn't name the updaters off.
            var app = new WalEditorAdvanced.Application.ExternalApplication { isRunUpdaters = true };

            Assert.Equal(Result.Succeeded, app.OnStartup(uiApp));
            var ours = UpdaterRegistry.GetRegisteredUpdaters().Except(before).ToList();
            Assert.Equal(new[] { "FamilyInstanceDeleteUpdater", "SelectOldWallsUpdater", "WallChangeUpdater", "WallDeleteUpdater" },
                ours.Select(u => u.GetType().Name).OrderBy(n => n));
            Assert.All(ours, u => Assert.Single(UpdaterRegistry.GetTriggers(u.GetUpdaterId())));

            Assert.Equal(Result.Succeeded, app.OnShutdown(uiApp));
            Assert.Equal(before.Count, UpdaterRegistry.GetRegisteredUpdaters().Count);
        }

        [Fact]
        public void SelectedWallsCommand_WithNothingSelected_Fails()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = string.Empty;

            var result = new GetSelectedWallsCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());

            Assert.Equal(Result.Failed, result);
        }

        [Fact]
        public void InstanceStorage_SavedWallIds_ReadBackOnSameAndNewStorage()
        {
            var doc = new Document();
            var instance = Instance(doc);
            var storage = new ElementStorage(instance);
            Assert.Equal(string.Empty, storage.VRead(SFN.FI.wallIds));

            storage.Save<IList<ElementId>>(SFN.FI.wallIds, new List<ElementId> { new ElementId(5), new ElementId(7) });

            Assert.Equal("5@7", storage.VRead(SFN.FI.wallIds));
            Assert.Equal("5@7", new ElementStorage(instance).VRead(SFN.FI.wallIds));
            Assert.Equal(string.Empty, new ElementStorage(Instance(doc)).VRead(SFN.FI.wallIds));
        }

        [Fact]
        public void DontAskParameter_DefaultsToYes_AndKeepsTheWrittenAnswer()
        {
            var doc = new Document();
            Assert.Equal("Yes", new DontAskParameter(doc, true).Read());

            new DontAskParameter(doc, true).Write("No");

            Assert.Equal("No", new DontAskParameter(doc, true).Read());
        }

        [Fact]
        public void UpdaterControllers_FoundPerDocument_AndStartOnFirstQuery()
        {
            var list = new ListUpdaterController();
            var doc = new Document();
            list.Controllers.Add(new UpdaterController(doc));

            Assert.Equal(0, list.GetIdx(doc));
            Assert.Equal(-1, list.GetIdx(new Document()));
            Assert.Equal(UpdaterState.Working, list.GetState(doc, true));
            list.Stop(doc);
            Assert.Equal(UpdaterState.Stopped, list.GetState(doc, true));
        }

        [Fact]
        public void WallChangeUpdaterHandler_GroupsTheChainThatAChangedWallsInstanceServes()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var w1 = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, null, 3));
            var w2 = doc.AddElement(new Wall(Line.CreateBound(new XYZ(10, 0, 0), new XYZ(10, 10, 0)), type, null, 3));
            var fi = doc.AddElement(new FamilyInstance { Name = "Wall cast", DependsOnId = w1.Id });
            doc.AddElement(new FamilyInstance { Name = "Not stored", DependsOnId = w1.Id });
            new ElementStorage(fi).Save<IList<ElementId>>(SFN.FI.wallIds, new List<ElementId> { w1.Id, w2.Id });

            WallChangeUpdaterHandler.Run(doc, new List<ElementId> { w1.Id }, out CuttingManager groups);

            var cutting = Assert.Single(groups.listCutting);
            Assert.Equal(new[] { w1.Id, w2.Id }, cutting.wallAndFis.ConvertAll(t => t.wall.Id));
            Assert.Equal(2, cutting.wallAndFis[0].fis.Count);
            Assert.Empty(cutting.wallAndFis[1].fis);
            WallChangeUpdaterHandler.Run(doc, new List<ElementId> { w2.Id }, out groups);
            Assert.Empty(groups.listCutting);
        }
    
        [Fact]
        public void OneWallShapeChangedHandler_ReadsEachCuttingsProfile_ThenSavesTheWallsTrackers()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(new XYZ(1, 0, 0), new XYZ(11, 0, 0)), type, null, 3));
            var cutting = new Cutting();
            cutting.wallAndFis.Add((wall, new List<FamilyInstance>()));
            var manager = new CuttingManager();
            manager.Add(cutting);
            Assert.Equal(string.Empty, new ElementStorage(wall).VRead(SFN.Wll.tracker));

            OneWallShapeChangedHandler.Run(manager, out var profiles);

            Assert.Equal(3, Assert.Single(profiles).TopLocationProfile.Max(p => p.Z), 6);
            Assert.Equal(new WallTracker(wall).ToString(), new ElementStorage(wall).VRead(SFN.Wll.tracker));
        }

        [Fact]
        public void RebuilderEE_ReplacesTheInstancesVoidsFromTheNewProfile_AndCutsTheWall()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            WalEditorAdvanced.Transmitter.listUpdaterController.Controllers.Add(new UpdaterController(doc));
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, null, 3));
            doc.AddElement(new Material { Name = "Concrete" });
            var famDoc = new Document { IsFamilyDocument = true, Title = "Hueco-" + wall.Id };
            var family = famDoc.LoadFamily(doc);
            var fi = doc.AddElement(new FamilyInstance { Symbol = doc.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol, DependsOnId = wall.Id });
            var oldVoids = new CreateAndLoadOnlyMain(famDoc, string.Empty);
            oldVoids.FFCreator(new Solid(new List<Face>()), true);
            var oldVoid = new FilteredElementCollector(famDoc).OfClass(typeof(FreeFormElement)).FirstElementId();
            var manager = new CuttingManager();
            manager.Add(new Cutting());
            manager.listCutting[0].wallAndFis.Add((wall, new List<FamilyInstance> { fi }));

            new RebuilderEE(manager, Utility.GetPoints(manager), null).Execute(uiapp);

            var voids = new FilteredElementCollector(famDoc).OfClass(typeof(FreeFormElement)).ToElementIds();
            Assert.NotEmpty(voids);
            Assert.DoesNotContain(oldVoid, voids);
            Assert.True(InstanceVoidCutUtils.InstanceVoidCutExists(wall, fi));
        }

        private class Side : WalEditorAdvanced.FamilyWork.ISolidLocation
        {
            public string Name => "Top";
            public bool IsTop => true;
            public string InstanceId => throw new NotSupportedException();
            public List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> GetList(List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst) => throw new NotSupportedException();
            public bool HasSolids(List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst) => throw new NotSupportedException();
            public List<Solid> GetSolids((Wall wall, List<Solid> solidTop, List<Solid> solidBot) wallset) => throw new NotSupportedException();
        }

        [Fact]
        public void InstanceStorageSaver_PutsAWallMeetingTheChainsStartInFront_AndAnUntouchingOneLast()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            Wall W(double x0, double x1) => doc.AddElement(new Wall(Line.CreateBound(new XYZ(x0, 0, 0), new XYZ(x1, 0, 0)), type, null, 3));
            var (w1, w0, far) = (W(10, 20), W(0, 10), W(50, 60));
            var fi = Instance(doc);
            InstanceStorageSaver.SaveWallDataToEmptyStorage(w1, fi);

            InstanceStorageSaver.SaveWallDataToFilledStorage(new List<Wall> { w0, far }, fi, new Side());

            Assert.Equal($"{w0.Id}@{w1.Id}@{far.Id}", new ElementStorage(fi).VRead(SFN.FI.wallIds));
        }

        [Fact]
        public void Recalculator_TakesPointsToPlan_RelativeToTheOrigin()
        {
            var points = IoCContainer.Recalculator.Recalculate(new List<XYZ> { new XYZ(3, 4, 7), new XYZ(-1, 2, -5) }, new XYZ(1, 1, 0));

            Assert.True(points[0].IsAlmostEqualTo(new XYZ(2, 3, 0)));
            Assert.True(points[1].IsAlmostEqualTo(new XYZ(-2, 1, 0)));
        }

        [Fact]
        public void PositionChecker_TakesAMovedChain_AndRefusesAReshapedOne()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            Wall ArcWall(XYZ center, double radius) =>
                doc.AddElement(new Wall(Arc.Create(center, radius, 0, Math.PI / 2, XYZ.BasisX, XYZ.BasisY), type, null, 3));
            var wall = ArcWall(new XYZ(20, 5, 0), 10);
            var fi = doc.AddElement(new FamilyInstance { Name = "Wall cast", DependsOnId = wall.Id });
            new ElementStorage(fi).Save<IList<ElementId>>(SFN.FI.wallIds, new List<ElementId> { wall.Id });
            WallChangeUpdaterHandler.Run(doc, new List<ElementId> { wall.Id }, out CuttingManager groups);

            new ElementStorage(wall).Save(SFN.Wll.tracker, new WallTracker(ArcWall(XYZ.Zero, 10)).ToString());
            Assert.True(PositionChecker.Run(groups, out CuttingManager singles));
            Assert.Single(singles.listCutting);

            new ElementStorage(wall).Save(SFN.Wll.tracker, new WallTracker(ArcWall(XYZ.Zero, 12)).ToString());
            Assert.False(PositionChecker.Run(groups, out singles));
            Assert.Empty(singles.listCutting);
        }

        [Fact]
        public void Sequences_ArcWallsOfOneCircle_FormOneChain_AnotherCircleItsOwn()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            Wall ArcWall(XYZ center, double start, double end) =>
                doc.AddElement(new Wall(Arc.Create(center, 10, start, end, XYZ.BasisX, XYZ.BasisY), type, null, 3));
            var q1 = ArcWall(XYZ.Zero, 0, Math.PI / 2);
            var q2 = ArcWall(XYZ.Zero, Math.PI / 2, Math.PI);
            var other = ArcWall(new XYZ(100, 0, 0), 0, Math.PI / 2);

            var chains = Sequences.GetWallSecuences(new List<Wall> { q1, q2, other });

            Assert.Equal(2, chains.Count);
            Assert.Equal(new[] { q1, q2 }, chains[0]);
            Assert.Equal(new[] { other }, chains[1]);
        }

        [Fact]
        public void Sequences_AWallListedBetweenTheArcsOfAChain_StillFormsItsOwnChain()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            Wall ArcWall(XYZ center, double start, double end) =>
                doc.AddElement(new Wall(Arc.Create(center, 10, start, end, XYZ.BasisX, XYZ.BasisY), type, null, 3));
            var q1 = ArcWall(XYZ.Zero, 0, Math.PI / 2);
            var other = ArcWall(new XYZ(100, 0, 0), 0, Math.PI / 2);
            var q2 = ArcWall(XYZ.Zero, Math.PI / 2, Math.PI);

            var chains = Sequences.GetWallSecuences(new List<Wall> { q1, other, q2 });

            Assert.Equal(2, chains.Count);
            Assert.Equal(new[] { q1, q2 }, chains[0]);
            Assert.Equal(new[] { other }, chains[1]);
        }

        [Fact]
        public void Copier_LoadsANewFamilyFromTheTemplate_AndFailsWithoutIt()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var walls = new List<Wall> { doc.AddElement(new Wall()) };
            TransmitterInit.Run(uiapp);
            Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => Copier.GetFam(walls));

            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(WalEditorAdvanced.Transmitter.pathToRFT));
            System.IO.File.WriteAllText(WalEditorAdvanced.Transmitter.pathToRFT, string.Empty);
            try
            {
                var family = Copier.GetFam(walls);

                Assert.Same(family, doc.GetElement(family.Id));
                Assert.Single(family.GetFamilySymbolIds());
            }
            finally { System.IO.File.Delete(WalEditorAdvanced.Transmitter.pathToRFT); }
        }

        [Fact]
        public void Copier_ReusesTheFamilyWhoseTypeNamesTheWall()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall());
            Family Loaded(string wallId)
            {
                var famDoc = new Document { IsFamilyDocument = true, Title = "Hueco-" + wallId };
                using (var t = new Transaction(famDoc, "types"))
                {
                    t.Start();
                    var p = famDoc.FamilyManager.AddParameter("BldrWallId", GroupTypeId.Geometry, (Category)null, false);
                    famDoc.FamilyManager.NewType("Hueco-" + wallId);
                    famDoc.FamilyManager.Set(p, wallId);
                    t.Commit();
                }
                var family = famDoc.LoadFamily(doc);
                family.AddParameter(new Parameter(new InternalDefinition("BldrIsNew"), StorageType.Integer)).Set(1);
                return family;
            }
            Loaded("999");
            var target = Loaded(wall.Id.ToString());

            Copier.CopyElementsFromAnotherSequences(doc, new List<Wall> { wall }, out Family found);

            Assert.Same(target, found);
        }

        [Fact]
        public void CreateAndLoad_MakesCuttingVoids_AndTheCleanerRemovesThem()
        {
            var famDoc = new Document { IsFamilyDocument = true };
            var loader = new CreateAndLoadOnlyMain(famDoc, string.Empty);

            loader.FFCreator(new Solid(new List<Face>()), true);
            var voids = new FilteredElementCollector(famDoc).OfClass(typeof(FreeFormElement)).ToElements();
            Assert.Equal(1, Assert.Single(voids).get_Parameter(BuiltInParameter.ELEMENT_IS_CUTTING).AsInteger());

            loader.FFCleaner(true, IsDeleteExistFF.Yes);
            Assert.Empty(new FilteredElementCollector(famDoc).OfClass(typeof(FreeFormElement)).ToElements());
        }

        [Fact]
        public void SolidLocations_SplitEachWallSetIntoItsSide_AndNameTheirStorageField()
        {
            var top = new Solid(new List<Face>());
            var bot = new Solid(new List<Face>());
            var sets = new List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)>
            {
                (new Wall(), new List<Solid> { top }, new List<Solid> { bot }),
                (new Wall(), null, new List<Solid> { bot }),
            };
            ISolidLocation upper = new TopSolidLocation(), lower = new BottomSolidLocation();

            Assert.Equal(new[] { 1, 0 }, upper.GetList(sets).Select(x => x.solidTop.Count + x.solidBot.Count));
            Assert.Equal(new[] { 1, 1 }, lower.GetList(sets).Select(x => x.solidBot.Count));
            Assert.Same(bot, lower.GetList(sets)[0].solidBot.Single());
            Assert.True(upper.HasSolids(sets));
            Assert.False(upper.HasSolids(sets.Skip(1).ToList()));
            Assert.Equal(SFN.Wll.TopInstanceId, upper.InstanceId);
            Assert.Equal(SFN.Wll.BottomInstanceId, lower.InstanceId);
        }

        [Fact]
        public void VoidWallCutter_CutsTheWall_OnlyByAnInstanceWhoseFamilyHoldsVoids()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall());
            FamilyInstance Placed(bool withVoid)
            {
                var famDoc = new Document { IsFamilyDocument = true, Title = withVoid ? "Void" : "Plain" };
                if (withVoid) new CreateAndLoadOnlyMain(famDoc, string.Empty).FFCreator(new Solid(new List<Face>()), true);
                var instance = doc.AddElement(new FamilyInstance { Name = "cut" });
                instance.Symbol = new FamilySymbol { Family = famDoc.LoadFamily(doc) };
                return instance;
            }
            var cutting = Placed(true);
            var empty = Placed(false);

            WalEditorAdvanced.WallWork.VoidWallCutter.Cut(cutting, wall);
            WalEditorAdvanced.WallWork.VoidWallCutter.Cut(empty, wall);

            Assert.True(InstanceVoidCutUtils.InstanceVoidCutExists(wall, cutting));
            Assert.False(InstanceVoidCutUtils.InstanceVoidCutExists(wall, empty));
        }
            /// <summary>A chain of three tracked arc walls (the instance of the middle one stores the chain) whose middle wall was moved off the chain.</summary>
        private static (Document doc, Wall[] walls, FamilyInstance fi) BrokenChain()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var walls = new[] { 0, 1, 2 }.Select(i => doc.AddElement(new Wall(Arc.Create(XYZ.Zero, 10, i * Math.PI / 6, (i + 1) * Math.PI / 6, XYZ.BasisX, XYZ.BasisY), type, null, 3))).ToArray();
            SaveWallTrackerParametersToStorage.Run(walls.ToList());
            var fi = doc.AddElement(new FamilyInstance { Name = "Wall cast", DependsOnId = walls[1].Id });
            new ElementStorage(fi).Save<IList<ElementId>>(SFN.FI.wallIds, walls.Select(w => w.Id).ToList());
            walls[1].Location.Move(new XYZ(5, 5, 0));
            return (doc, walls, fi);
        }

        [Fact]
        public void WallChangeUpdater_OnABrokenChain_DeletesTheMovedWallsInstance_AndRestartsItself()
        {
            var (doc, walls, fi) = BrokenChain();
            doc.ActiveView = doc.AddElement(new View());
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            WalEditorAdvanced.Transmitter.listUpdaterController.Controllers.Add(new UpdaterController(doc));
            ExternalEvent.ExecutePending(uiapp);

            new WallChangeUpdater(new UIControlledApplication()).Execute(new UpdaterData(doc, null, new List<ElementId> { walls[1].Id }, null));

            Assert.Equal(UpdaterState.Stopped, WalEditorAdvanced.Transmitter.listUpdaterController.GetState(doc));
            Assert.Equal(new WallTracker(walls[1]).ToString(), new ElementStorage(walls[1]).VRead(SFN.Wll.tracker));
            ExternalEvent.ExecutePending(uiapp);
            Assert.Null(doc.GetElement(fi.Id));
            Assert.Equal(UpdaterState.Working, WalEditorAdvanced.Transmitter.listUpdaterController.GetState(doc));
        }

        [Fact]
        public void ThiknessRunner_WhenTheProfilesCannotBeRead_ClosesItsProgressForm_AndRestartsTheUpdater()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            WalEditorAdvanced.Transmitter.listUpdaterController.Controllers.Add(new UpdaterController(doc));
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, null, 3));
            var manager = new CuttingManager();
            manager.Add(new Cutting());
            manager.listCutting[0].wallAndFis.Add((wall, new List<FamilyInstance>()));
            doc.Delete(wall.Id);
            var forms = System.Windows.Forms.Application.OpenForms.Count;

            Assert.ThrowsAny<Exception>(() => WalEditorAdvanced.Updaters.WallChangeUpdater.RunMetamorphose.ThiknessRunner.Run(uiapp, doc, manager));

            Assert.Equal(forms, System.Windows.Forms.Application.OpenForms.Count);
            Assert.Equal(UpdaterState.Working, WalEditorAdvanced.Transmitter.listUpdaterController.GetState(doc));
        }

        private class CountingHandler : IExternalEventHandler
        {
            public int Runs;
            public void Execute(UIApplication app) => Runs++;
            public string GetName() => nameof(CountingHandler);
        }

        [Fact]
        public void ExternalEventRunner_RunsAFinishedEventNoMore_WhenTheNextOneIsRun()
        {
            var uiapp = new UIApplication(new Document().Application);
            var first = new CountingHandler();
            var second = new CountingHandler();

            ExternalEventRunner.Run(ExternalEvent.Create(first));
            ExternalEvent.ExecutePending(uiapp);
            ExternalEventRunner.Run(ExternalEvent.Create(second));
            ExternalEvent.ExecutePending(uiapp);

            Assert.Equal(1, first.Runs);
            Assert.Equal(1, second.Runs);
        }

        [Fact]
        public void ChainBreakHandler_SplitsAtTheMovedWall_AndResetsTheLaterPiecesInstanceIds()
        {
            var (doc, walls, fi) = BrokenChain();
            var first = doc.AddElement(new FamilyInstance { Name = "Wall cast", DependsOnId = walls[0].Id });
            new ElementStorage(walls[2]).Save<IList<ElementId>>(SFN.Wll.TopInstanceId, new List<ElementId> { fi.Id });
            WallChangeUpdaterHandler.Run(doc, new List<ElementId> { walls[0].Id, walls[1].Id }, out var groups);

            var split = ChainBreakMetamorphosisHandler.Run(doc, groups, out var profiles);

            Assert.Equal(2, split.listCutting.Count);
            Assert.Empty(profiles);
            Assert.Equal(walls[0].Id.ToString(), new ElementStorage(first).VRead(SFN.FI.wallIds));
            Assert.Equal(string.Empty, new ElementStorage(walls[2]).VRead(SFN.Wll.TopInstanceId));
            ExternalEvent.ExecutePending(new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) });
            Assert.Null(doc.GetElement(fi.Id));
            Assert.Same(first, doc.GetElement(first.Id));
        }

        [Fact]
        public void LineWallCreator_CreateTwoSide_ReplacesTheWallByItsProfile()
        {
            var doc = new Document();
            var level = Level.Create(doc, 0);
            var type = doc.AddElement(new WallType { Width = 0.5 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, level.Id, 3));
            var upps = new List<XYZ> { new XYZ(0, 0, 5), new XYZ(0.05, 0, 5), new XYZ(5, 0, 6), new XYZ(10, 0, 5) };
            var dowws = new List<XYZ> { new XYZ(0, 0, 1), new XYZ(10, 0, 2) };
            var newWalls = new List<Wall>();

            LineWallCreator.CreateTwoSide(new List<Wall> { wall }, upps, dowws, ref newWalls);

            var created = Assert.Single(newWalls);
            Assert.Null(doc.GetElement(wall.Id));
            Assert.Same(created, doc.GetElement(created.Id));
            Assert.Equal(1, created.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble(), 9);
            Assert.Equal(5, created.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 9);
        }

        [Fact]
        public void PointsCorrector_Run_TakesXYOfTheReferenceAndThrowsWithoutMatch()
        {
            var points = new List<XYZ> { new XYZ(1.000001, 2, 7), new XYZ(5, 5, 3) };

            PointsCorrector.Run(new List<XYZ> { new XYZ(1, 2, 0) }, points);

            Assert.True(points[0].IsAlmostEqualTo(new XYZ(1, 2, 7)));
            Assert.Throws<Exception>(() => PointsCorrector.Run(new List<XYZ> { new XYZ(9, 9, 0) }, points));
        }

        [Fact]
        public void Distincter_Distinct_DropsPointsWithinTheShortCurveTolerance()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), null, Level.Create(doc, 0).Id, 3));
            var data = new WallData(wall, new List<XYZ> { new XYZ(10, 0, 0) });
            data.pnts.AddRange(new[] { XYZ.Zero, new XYZ(0.001, 0, 0), new XYZ(1, 0, 0) });
            var datas = new List<WallData> { data };

            Distincter.Distinct(doc, ref datas);

            Assert.Equal(2, datas[0].pnts.Count);
        }

        [Fact]
        public void SegmentShifter_OnAStraightWall_OffsetsBothEndsOfTheSegment()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), null, Level.Create(doc, 0).Id, 3));
            var data = new WallData(wall, new List<XYZ> { new XYZ(10, 0, 0) });
            data.pntsSegment.Add(new WallData.ExpandedSegment { p0 = new XYZ(2, 0, 1), p1 = new XYZ(6, 0, 1) });

            SegmentShifter.Shift(doc, 0.5, data);

            Assert.True(data.LeftSegm[0].p0.IsAlmostEqualTo(new XYZ(2, 0.5, 1)));
            Assert.True(data.LeftSegm[0].p1.IsAlmostEqualTo(new XYZ(6, 0.5, 1)));
        }

        [Fact]
        public void SaveToStorageAfterCreate_LinksTheWallToItsTopAndBottomInstances_BothWays()
        {
            var doc = new Document();
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, null, 3));
            var (top, bottom) = (Instance(doc), Instance(doc));

            WalEditorAdvanced.General.SaveToStorageAfterCreateInstanceNewOrExist.Run(wall, new List<FamilyInstance> { top }, new List<FamilyInstance> { bottom });

            Assert.Equal(top.Id.ToString(), new ElementStorage(wall).VRead(SFN.Wll.TopInstanceId));
            Assert.Equal(bottom.Id.ToString(), new ElementStorage(wall).VRead(SFN.Wll.BottomInstanceId));
            Assert.Equal(wall.Id.ToString(), new ElementStorage(top).VRead(SFN.FI.wallIds));
            Assert.Equal(wall.Id.ToString(), new ElementStorage(bottom).VRead(SFN.FI.wallIds));
        }

        [Fact]
        public void GetNewOrExistorMixedFi_PlacesOneTypePerSolidOfTheWall_AndFitsTheWallBetweenTheVoids()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var type = doc.AddElement(new WallType { Name = "Generic 200", Width = 0.66 });
            var wall = doc.AddElement(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type, Level.Create(doc, 0).Id, 3));
            wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).IsReadOnly = true;
            Solid Box(double z0, double z1) => GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(new XYZ(0, -1, z0), new XYZ(10, -1, z0)), Line.CreateBound(new XYZ(10, -1, z0), new XYZ(10, 1, z0)),
                Line.CreateBound(new XYZ(10, 1, z0), new XYZ(0, 1, z0)), Line.CreateBound(new XYZ(0, 1, z0), new XYZ(0, -1, z0)),
            }) }, XYZ.BasisZ, z1 - z0);
            TransmitterInit.Run(uiapp);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(WalEditorAdvanced.Transmitter.pathToRFT));
            System.IO.File.WriteAllText(WalEditorAdvanced.Transmitter.pathToRFT, string.Empty);
            try
            {
                var family = Copier.GetFam(new List<Wall> { wall });

                WalEditorAdvanced.General.GetNewOrExistorMixedFi.Run(ref family, (wall, new List<Solid> { Box(2.5, 4) }, new List<Solid> { Box(-1, 0.5) }),
                    XYZ.Zero, Correlation.New, out var top, out var bottom);

                var placed = top.Concat(bottom).Select(fi => fi.Symbol).ToList();
                Assert.Equal(2, placed.Count);
                Assert.All(placed, s => Assert.Same(family, s.Family));
                Assert.Equal(2, placed.Select(s => s.Name).Where(n => n.StartsWith(wall.Id.ToString())).Distinct().Count());
                Assert.Equal(0.3, wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble(), 6);
                Assert.Equal(2.4, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);
            }
            finally { System.IO.File.Delete(WalEditorAdvanced.Transmitter.pathToRFT); }
        }

        // A wall's edge points from x0 to x1: left at y 0, right at y 1; top and bottom heights at each end.
        private static PairLftRght Pair(double x0, double x1, double top0, double top1, double bot0, double bot1)
        {
            List<XYZ> Edge(double y, double z0, double z1) => new List<XYZ> { new XYZ(x0, y, z0), new XYZ(x1, y, z1) };
            return new PairLftRght(Edge(0, top0, top1), Edge(1, top0, top1), Edge(0, bot0, bot1), Edge(1, bot0, bot1));
        }

        [Fact]
        public void WallFlatnessGetter_RecordsTheFlatSide_AndClearsItsPoints()
        {
            var flatTop = Pair(0, 10, 3, 3, 0, 1);
            var flatBoth = Pair(10, 20, 3, 3, 0, 0);

            var flatness = WallFlatnessGetter.GetFlatnessAndDeleteFlatPoints(new List<Wall> { null, null }, new List<PairLftRght> { flatTop, flatBoth });

            Assert.Equal(new[] { FlatnessSides.Top, FlatnessSides.Both }, flatness.Select(f => f.flatnessSides).ToArray());
            Assert.Empty(flatTop.lftTop);
            Assert.Equal(2, flatTop.lftBot.Count);
            Assert.Empty(flatBoth.lftBot);
        }

        [Fact]
        public void RemoverPointsByFlatSide_ClearsThePointsOfTheSidesThatAreNotFlat()
        {
            var flatBottom = Pair(0, 10, 3, 4, 0, 0);
            var skewed = Pair(10, 20, 4, 5, 0, 1);

            RemoverPointsByFlatSide.Run(FlatnessSides.FlatByLeft, new List<PairLftRght> { flatBottom });
            RemoverPointsByFlatSide.Run(FlatnessSides.NotFlat, new List<PairLftRght> { skewed });

            Assert.Empty(flatBottom.rghtTop);
            Assert.Equal(2, flatBottom.rghtBot.Count);
            Assert.Empty(skewed.lftTop);
            Assert.Empty(skewed.rghtBot);
        }

        [Fact]
        public void PairsCombainer_MergesTheTouchingFlatEdgesOfNeighbours_IntoTheFirst()
        {
            var first = Pair(0, 10, 3, 3, 0, 0);
            var second = Pair(10, 20, 3, 3, 0, 0);
            var flat = new List<WallFlatness> { new WallFlatness { flatnessSides = FlatnessSides.Flat }, new WallFlatness { flatnessSides = FlatnessSides.Flat } };

            PairsCombainer.Run(new List<PairLftRght> { first, second }, flat);

            Assert.Equal(new[] { 0.0, 10, 20 }, first.lftTop.Select(p => p.X));
            Assert.Equal(new[] { 0.0, 10, 20 }, first.rghtBot.Select(p => p.X));
            Assert.Empty(second.lftTop);
        }
    }
}

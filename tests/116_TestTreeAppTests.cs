using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp;
using TestTreeApp.Common;
using TestTreeApp.Handlers;
using TestTreeApp.Messages;
using TestTreeApp.SelectionFilters;
using TestTreeApp.PressKeyNS;
using TestTreeApp.TreeConnection;
using Xunit;

namespace EnvLoader.Tests
{
    // 116 with 083 and 123: the tree connection tool. Its command opens a WPF window (which does not run here) behind
    // the licence check; the window's buttons set the state that the request handler's modes run in the host's API
    // context. The modes link plants by a connection line, kept in extensible storage on the line and the plants.
    public class TestTreeAppTests
    {
        public TestTreeAppTests()
        {
            ApplicationSettings.ResetAllSettings();
            // The translations come from the language file of an install (an empty one: every key is its own text).
            ApplicationSettings.InitializeMultilangFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(ApplicationSettings.MultiLangJsonFile));
            if (!File.Exists(ApplicationSettings.MultiLangJsonFile))
                File.WriteAllText(ApplicationSettings.MultiLangJsonFile, "{}");
        }

        private static (Document doc, Transaction placing) Site()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new ViewPlan { Name = "Site plan" });
            var placing = new Transaction(doc);
            placing.Start();
            return (doc, placing);
        }

        // A tree: a planting instance standing at its point.
        private static FamilyInstance Tree(Document doc, double x, double y) =>
            doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_Planting), Location = new LocationPoint(new XYZ(x, y, 0)) });

        [Fact]
        public void App_RegistersItsUpdatersUntilTheHiddenOne_AndCommandIsRefusedWithoutLicence()
        {
            var ui = new UIControlledApplication();
            // The line updater's id is a hidden string, which comes back as its key.
            Assert.Throws<FormatException>(() => new App().OnStartup(ui));
            Assert.True(UpdaterRegistry.IsUpdaterRegistered(new UpdaterId(ui.ActiveAddInId, new Guid(UpdaterGuid.UpdaterGuid_001))));
            Assert.True(UpdaterRegistry.IsUpdaterRegistered(new UpdaterId(ui.ActiveAddInId, new Guid(Constants.DeleteSplineUpdaterGuid))));

            var (doc, placing) = Site();
            placing.Commit();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            string message = null;
            Assert.Throws<UnauthorizedAccessException>(() => new Command().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        [Fact]
        public void Storage_LinksALineToItsPlantsInOrder_AndFindsTheLinesAgain()
        {
            var (doc, placing) = Site();
            var trees = new[] { Tree(doc, 0, 0), Tree(doc, 5, 0), Tree(doc, 10, 0) }.Select(t => t.UniqueId).ToList();
            placing.Commit();
            Assert.Empty(ConnectionBL.GetAllSplines(doc, null)); // no storage yet

            using (var t = new Transaction(doc))
            {
                t.Start("line");
                Main.BuildPlantingGroup(doc, trees, null, 0, false);
                t.Commit();
            }
            var line = doc.Elements.OfType<CurveElement>().Single().UniqueId;
            StorageUtils.SetStorage(doc, line, trees, true);

            var lineSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
            var order = doc.GetElement(line).GetEntity(lineSchema).Get<IDictionary<string, int>>(lineSchema.GetField(Constants.LineStorage));
            Assert.Equal(trees, order.OrderBy(p => p.Value).Select(p => p.Key));
            var plantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            Assert.All(trees, t => Assert.Equal(trees.IndexOf(t), doc.GetElement(t).GetEntity(plantSchema).Get<IDictionary<string, int>>(plantSchema.GetField(Constants.PlantStorage))[line]));
            Assert.Equal(new[] { doc.GetElement(line).Id.ToString() }, ConnectionBL.GetAllSplines(doc, null));
        }

        [Fact]
        public void Storage_MovesOldPlantDataToTheNewSchema_DroppingLinesSinceDeleted()
        {
            var (doc, placing) = Site();
            var tree = Tree(doc, 0, 0);
            var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(XYZ.Zero, XYZ.BasisY));
            var gone = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(XYZ.Zero, XYZ.BasisX));
            var entity = new Entity(StorageUtils.GetStorageIfExist(doc, true, StorageMode.Plant));
            entity.Set<IDictionary<int, int>>("plantIdAndSplIds", new Dictionary<int, int> { [line.Id.IntegerValue] = 0, [gone.Id.IntegerValue] = 1 });
            tree.SetEntity(entity);
            doc.Delete(gone.Id);

            StorageUtils.UpdateSchemasOfPlants(doc, new List<string> { tree.UniqueId });
            var plantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
            Assert.Equal(new[] { line.UniqueId }, tree.GetEntity(plantSchema).Get<IDictionary<string, int>>("plantIdAndSplIds").Keys);
            placing.Commit();
        }

        [Fact]
        public void Assembly_ALineThatHoldsNoPlantsIsInNoAssembly()
        {
            var (doc, placing) = Site();
            StorageUtils.GetStorageIfExist(doc, true, StorageMode.NewSpline);
            var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(XYZ.Zero, XYZ.BasisY));
            placing.Commit();
            Assert.False(AssemblyBL.CheckIfSplineInOneAssembly(doc, line.UniqueId, out _));
        }

        [Fact]
        public void Main_DrawsTheLineThroughThePlants_AndPutsANewTreeBesideItsNearestSegment()
        {
            var (doc, placing) = Site();
            var trees = new[] { Tree(doc, 0, 0), Tree(doc, 10, 0), Tree(doc, 20, 0) }.Select(t => t.UniqueId).ToList();
            var between = Tree(doc, 14, 3).UniqueId;

            Main.BuildPlantingGroup(doc, trees, null, 0, false);
            var curve = doc.Elements.OfType<CurveElement>().Single().GeometryCurve;
            Assert.IsType<HermiteSpline>(curve);
            // The ends stand 3 mm off their trees in X and Y, so that no other line starts there.
            Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(3, 3, 0) / 304.8));
            Assert.True(curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(20 + 3 / 304.8, 3 / 304.8, 0)));

            Assert.Equal(new[] { trees[0], trees[1], between, trees[2] }, Main.AddNewTreeToTheRightPosition(doc, trees, between));
            placing.Commit();
        }

        [Fact]
        public void Main_RedrawsAGroupWhoseLineWasDeleted_AndAddsATreeToAGroupOfOne()
        {
            var (doc, placing) = Site();
            var trees = new[] { Tree(doc, 0, 0), Tree(doc, 10, 0) }.Select(t => t.UniqueId).ToList();
            Main.BuildPlantingGroup(doc, trees, null, 0, false);
            var line = doc.Elements.OfType<CurveElement>().Single();
            doc.Delete(line.Id);

            Main.BuildPlantingGroup(doc, trees, line.UniqueId, 0, false);
            Assert.IsType<HermiteSpline>(doc.Elements.OfType<CurveElement>().Single().GeometryCurve);

            var far = Tree(doc, 5, 5).UniqueId;
            var adding = System.Threading.Tasks.Task.Run(() => Main.AddNewTreeToTheRightPosition(doc, new List<string> { trees[0] }, far));
            Assert.True(adding.Wait(10000));
            Assert.Equal(new[] { far, trees[0] }, adding.Result);
            placing.Commit();
        }

        [Fact]
        public void Update_RedrawsTheLineOfAMovedTreeAtTheTreesHeight()
        {
            var (doc, placing) = Site();
            var trees = new[] { Tree(doc, 0, 0), Tree(doc, 10, 0) };
            var ids = trees.Select(t => t.UniqueId).ToList();
            Main.BuildPlantingGroup(doc, ids, null, 0, false);
            placing.Commit();
            StorageUtils.SetStorage(doc, doc.Elements.OfType<CurveElement>().Single().UniqueId, ids, true);

            trees[1].Location.Move(new XYZ(5, 0, 0));
            TestTreeApp.Updater.UpdateElements.UpdatePlanting(doc, trees[1], null);
            Assert.Equal(0, doc.Elements.OfType<CurveElement>().Single().GeometryCurve.GetEndPoint(1).Z, 9);
        }

        [Fact]
        public void ScreenPoint_MapsOntoTheModelAreaTheViewShows()
        {
            var (doc, placing) = Site();
            placing.Commit();
            // The middle of the view's window is the middle of its zoom corners, (-50, -25) to (50, 25).
            Assert.True(WindowCoordinateTransformer.FromScreenToRevit(new UIDocument(doc), new System.Drawing.Point(1100, 600)).IsAlmostEqualTo(XYZ.Zero));
        }

        [Fact]
        public void PlaceTag_ThePicksEndWhenTheUserCancels()
        {
            var (doc, placing) = Site();
            placing.Commit();
            var uidoc = new UIDocument(doc);
            var filter = new TagPlacingFilter(uidoc, ElementId.InvalidElementId);
            // The host's picks here are cancelled as by Esc, with the host's own message.
            var picking = System.Threading.Tasks.Task.Run(() => { PlaceTagBL.GetElbowPoint(uidoc, filter); PlaceTagBL.SetTagHeadPosition(uidoc, filter); });
            Assert.True(picking.Wait(10000));
        }

        [Fact]
        public void RequestHandler_TakesApartTheAssembliesTheLineDeletionCollected()
        {
            var (doc, placing) = Site();
            var a = Tree(doc, 0, 0);
            var b = Tree(doc, 5, 0);
            var assembly = AssemblyInstance.Create(doc, new List<ElementId> { a.Id, b.Id }, new ElementId(BuiltInCategory.OST_Planting));
            placing.Commit();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };

            ApplicationSettings.AssemblyInstances = new List<AssemblyInstance> { assembly };
            ApplicationFacade.MakeRequestWithoutForm(RequestId.DisassembleMode);
            ExternalEvent.ExecutePending(uiapp);

            Assert.Null(doc.GetElement(assembly.Id));
            Assert.Equal(ElementId.InvalidElementId, a.AssemblyInstanceId);
            Assert.Null(ApplicationSettings.AssemblyInstances);
            Assert.Equal(RequestId.Wait, ApplicationSettings.CurrentState);
        }

        [Fact]
        public void Messages_TheWarningCommitsWhenClosed()
        {
            if (FailureDefinition.Find(new FailureDefinitionId(CannotAddTreeToAssembly.Guid)) == null)
                CannotAddTreeToAssembly.Initialise();
            var (doc, placing) = Site();
            placing.Commit();

            Assert.True(CannotAddTreeToAssembly.Post(doc, out var elementId));
            Assert.Null(elementId);
            Assert.Single(doc.PostedFailures);
        }

        [Fact]
        public void FindExisting_ReportsALineThatTheViewDoesNotShow()
        {
            var (doc, placing) = Site();
            var trees = new[] { Tree(doc, 0, 0), Tree(doc, 10, 0) };
            foreach (var t in trees)
                t.AddParameter(new Parameter(new InternalDefinition("Mark", BuiltInParameter.ALL_MODEL_MARK), StorageType.String));
            var ids = trees.Select(t => t.UniqueId).ToList();
            Main.BuildPlantingGroup(doc, ids, null, 0, false);
            placing.Commit();
            var line = doc.Elements.OfType<CurveElement>().Single().UniqueId;
            StorageUtils.SetStorage(doc, line, ids, true);
            var other = doc.AddElement(new ViewPlan { Name = "Copy of site plan" });

            Assert.Empty(ConnectionBL.GetAllSplinesFindExisting(doc, doc.ActiveView.Id));
            Assert.Equal(new[] { line }, ConnectionBL.GetAllSplinesFindExisting(doc, other.Id));
        }
    }
}

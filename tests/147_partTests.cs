using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SnapSketchPlan.Common;
using SnapSketchPlan.Entities.ModelLineCreatorNS;
using SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater;
using SnapSketchPlan.Entities.ReferencePlaneCreatorNS;
using SnapSketchPlan.Entities.RestoreManagerNS;
using SnapSketchPlan.IoC;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event
    public class SnapSketchPlanTests
    {
        private static (UIApplication, View3D) Model()
        {
            var doc = new Document();
            var view = doc.AddElement(new View3D { ViewDirection = new XYZ(-1, 1, -1).Normalize() });
            doc.ActiveView = view;
            return (new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) }, view);
        }

        [Fact]
        public void LoaderStart_StartsTheControllerWhichRegistersTheFamilyInsertUpdater()
        {
            var app = new SnapSketchPlan.ExtApp.ExternalApp();
            var host = new UIControlledApplication();

            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            var updater = Assert.IsType<FamilyInsertUpdater>(IoCContainer.ResolveMain<IFamilyInsertUpdaer>());
            Assert.True(UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()));
            Assert.Single(UpdaterRegistry.GetTriggers(updater.GetUpdaterId()));

            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()));
        }

        [Fact]
        public void Command_CancelledPickChangesNothing_TypedElevationStopsAtTheLicenceRefusal()
        {
            var (uiapp, view) = Model();
            var message = string.Empty;
            var command = new SnapSketchPlan.ExtCommand.SnapSketchPlanCommand();

            // No marker family beside the program: the pick gives no point, and the snap is rolled back.
            Assert.Equal(Result.Succeeded, command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Null(view.SketchPlane);
            Assert.Empty(uiapp.PostedCommands);

            // An elevation typed in the panel takes the place of the pick, once.
            var restoreManager = IoCContainer.ResolveMain<IRestoreManager>();
            restoreManager.SetElevation(10);
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
                command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Null(restoreManager.GetSavedElevationAnnReset());
            Assert.Null(view.SketchPlane);
        }

        [Fact]
        public void Snap_SetsAHorizontalPlaneThroughThePoint_AndTheRestorePutsTheOldOneBack()
        {
            var (uiapp, view) = Model();
            var doc = view.Document;
            SketchPlane old;
            using (var t = new Transaction(doc, "old"))
            {
                t.Start();
                old = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero));
                view.SketchPlane = old;
                t.Commit();
            }
            var direction = view.ViewDirection;

            IoCContainer.ResolveMain<IRestoreManager>().Create(view, old);
            IoCContainer.ResolveMain<IReferencePlaneCreator>().CreateAndSet(new XYZ(1, 2, 7.5), view);

            var plane = view.SketchPlane.GetPlane();
            Assert.True(plane.Normal.IsAlmostEqualTo(XYZ.BasisZ));
            Assert.Equal(7.5, plane.Origin.Z, 9);
            Assert.True(view.ViewDirection.IsAlmostEqualTo(direction)); // the straight-down look is undone
            Assert.False(CurrentState.IsWorkPlaneVisible);
            Assert.Single(new FilteredElementCollector(doc, view.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid));

            IoCContainer.ResolveMain<IModelLineCreator>().PostCommand(uiapp);
            Assert.Equal(RevitCommandId.LookupPostableCommandId(PostableCommand.ModelLine), Assert.Single(uiapp.PostedCommands));

            // The restore comes two idle moments later: MidEventHandler, then the restore it queues.
            IoCContainer.ResolveMain<IRestoreManager>().Raise();
            ExternalEvent.ExecutePending(uiapp);
            Assert.NotSame(old, view.SketchPlane);
            ExternalEvent.ExecutePending(uiapp);
            Assert.Same(old, view.SketchPlane);
            Assert.Empty(new FilteredElementCollector(doc, view.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid));
        }

        [Fact]
        public void FamilyInsertUpdater_TakesThePointOfTheWatchedMarkerOnlyAndDeletesIt()
        {
            var doc = new Document();
            var marker = doc.AddElement(new FamilySymbol { Name = "SnapPoint" });
            var other = doc.AddElement(new FamilySymbol { Name = "Chair" });
            var placed = doc.AddElement(new FamilyInstance { Symbol = marker, Location = new LocationPoint(new XYZ(3, 4, 5)) });
            var chair = doc.AddElement(new FamilyInstance { Symbol = other, Location = new LocationPoint(new XYZ(9, 9, 9)) });
            var updater = new FamilyInsertUpdater();

            updater.Execute(new UpdaterData(doc, new[] { placed.Id }, null, null));
            Assert.NotNull(doc.GetElement(placed.Id)); // no pick waits: nothing is taken

            updater.Watch(marker.Id);
            updater.Execute(new UpdaterData(doc, new[] { chair.Id, placed.Id }, null, null));
            Assert.True(updater.TakePoint().IsAlmostEqualTo(new XYZ(3, 4, 5)));
            Assert.Null(doc.GetElement(placed.Id));
            Assert.NotNull(doc.GetElement(chair.Id));
            Assert.Null(updater.TakePoint());
        }

        [Fact]
        public void ElevationItems_BasePointsThenLevels_SurveyPointLessItsElevation()
        {
            var doc = new Document();
            Level.Create(doc, 12);
            Level.Create(doc, -3);
            doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_ProjectBasePoint), Position = new XYZ(0, 0, 5) });
            var provider = new ElevationItemProvider();

            provider.Load(doc);
            var items = provider.Get().ToList();
            Assert.Equal(new[] { ElevationType.ProjectBasePoint, ElevationType.SurveyPoint, ElevationType.InternalOrigin, ElevationType.Relative, ElevationType.Level, ElevationType.Level },
                items.Select(i => i.GetElevationType()).ToArray());
            Assert.Equal(new[] { true, false, true, true, true, true }, items.Select(i => i.IsValid).ToArray());
            Assert.Equal(new[] { 5.0, 0, 0, 0, -3, 12 }, items.Select(i => i.GetElevationValue()).ToArray());
            Assert.Equal(ElevationMode.Level, items[4].GetKind());

            var survey = doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_SharedBasePoint), Position = new XYZ(0, 0, 3) });
            survey.AddParameter(new Parameter(new InternalDefinition("Elevation", BuiltInParameter.BASEPOINT_ELEVATION_PARAM), StorageType.Double)).Set(1.0);
            provider.Load(doc);
            Assert.Equal(2, provider.Get().ElementAt(1).GetElevationValue(), 9);
        }
    }
}

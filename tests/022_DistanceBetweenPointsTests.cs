using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DistanceBetweenPoints;
using DistanceBetweenPoints.Common;
using DistanceBetweenPoints.Model;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event; the tool keeps its mode and marker family in static fields
    public class DistanceBetweenPointsTests
    {
        [Fact]
        public void Command_TheWindowRaisesTheMeasuringOnce_WhichTheLicenceRefuses()
        {
            var doc = new Document();
            var handler = new RequestHandler();
            var viewModel = new ViewModel(new UIDocument(doc), ExternalEvent.Create(handler), handler, null);

            // As the window does when it has loaded; a second call raises nothing.
            viewModel.StatusOn();
            viewModel.StatusOn();

            Assert.Same(viewModel, handler.ViewModel);
            var host = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => ExternalEvent.ExecutePending(host));
            ExternalEvent.ExecutePending(host);
        }

        [Fact]
        public void Startup_RegistersTheMarkerUpdaterOnGenericModels()
        {
            var app = new UIControlledApplication(new ControlledApplication());

            Assert.Equal(Result.Succeeded, new DistanceBetweenPoints.App.Application().OnStartup(app));

            var updater = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == "DistancePointsUpdater");
            var trigger = UpdaterRegistry.GetTriggers(updater.GetUpdaterId()).Single();
            Assert.True(trigger.Filter.PassesFilter(new Element { Category = new Category(BuiltInCategory.OST_GenericModel) }));
            Assert.False(trigger.Filter.PassesFilter(new Element { Category = new Category(BuiltInCategory.OST_Walls) }));
            Assert.Equal(Result.Succeeded, new DistanceBetweenPoints.App.Application().OnShutdown(app));
            Assert.False(UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()));
        }

        [Fact]
        public void Updater_EndsThePlacementOnceTwoMarkersStand_OrOneInAChain_NotWhileSyncing()
        {
            var host = new ControlledApplication();
            var updater = new DistanceBetweenPoints.App.Updater(new UIControlledApplication(host));
            var doc = new Document();
            Data.FamilyName = "2024";
            var marker = doc.AddElement(new FamilySymbol { Name = "2024", Family = doc.AddElement(new Family { Name = "2024" }) });
            var other = doc.AddElement(new FamilySymbol { Name = "Tree", Family = doc.AddElement(new Family { Name = "Tree" }) });
            FamilyInstance Place(FamilySymbol symbol) => doc.AddElement(new FamilyInstance { Symbol = symbol, Category = new Category(BuiltInCategory.OST_GenericModel) });
            bool PlacementGoesOn()
            {
                Data.IsCancelledByUser = true;
                updater.Execute(new UpdaterData(doc, null, null, null));
                return Data.IsCancelledByUser;
            }

            Data.Mode = Mode.Distance;
            Place(marker);
            Place(other);
            Assert.True(PlacementGoesOn());
            Place(marker);
            Assert.False(PlacementGoesOn());
            host.RaiseSynchronizing(doc, finished: false);
            Assert.True(PlacementGoesOn());
            host.RaiseSynchronizing(doc, finished: true);

            doc.Delete(doc.Elements.OfType<FamilyInstance>().First().Id);
            Data.Mode = Mode.Chain;
            Assert.False(PlacementGoesOn());
        }

        [Fact]
        public void MarkerFamily_IsNamedAfterTheHostVersionUpTo2027()
        {
            EmbeddedFamilyExtractor.StoreRevitVersion("2027");
            Assert.Equal("2027", EmbeddedFamilyExtractor.GetFamilyName());
            EmbeddedFamilyExtractor.StoreRevitVersion("2028");
            Assert.Equal(string.Empty, EmbeddedFamilyExtractor.GetFamilyName());
            EmbeddedFamilyExtractor.StoreRevitVersion("Preview");
            Assert.Equal("Preview", EmbeddedFamilyExtractor.GetFamilyName());
        }
    }
}

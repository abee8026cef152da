using System.Linq;
using Autodesk.Revit.DB;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.ProjectBasePoint;
using Xunit;

namespace EnvLoader.Tests
{
    public class SetProjectBasePointTests
    {
        private static Element Placed(Document doc, Element element, BuiltInCategory? category, double minZ, Location location = null)
        {
            element.Category = category.HasValue ? new Category(category.Value) : null;
            element.Location = location ?? new LocationPoint(new XYZ(0, 0, minZ));
            if (location != null) // a location that cannot move: the element's box is that of its geometry
                element.Geometry.Add(Line.CreateBound(new XYZ(0, 0, minZ), new XYZ(1, 1, minZ + 3)));
            return doc.AddElement(element);
        }

        // The host starts the App once a session; its start registers the failure definitions.
        private static readonly System.Lazy<(SetProjectBasePoint.App, Autodesk.Revit.UI.UIControlledApplication, Autodesk.Revit.UI.Result)> Started =
            new System.Lazy<(SetProjectBasePoint.App, Autodesk.Revit.UI.UIControlledApplication, Autodesk.Revit.UI.Result)>(() =>
            {
                var app = new SetProjectBasePoint.App();
                var host = new Autodesk.Revit.UI.UIControlledApplication();
                return (app, host, app.OnStartup(host));
            });

        [Fact]
        public void AppSubscribesToViewActivationAtStartupAndLetsGoAtShutdown()
        {
            var (app, host, result) = Started.Value;

            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, result);
            Assert.Equal(1, host.SubscriberCount("ViewActivated"));
            Assert.EndsWith("Lang.json", ApplicationSettings.LangJsonFile);
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, app.OnShutdown(host));
            Assert.Equal(0, host.SubscriberCount("ViewActivated"));
        }

        [Fact]
        public void CommandStopsAtTheLicenceRefusalWithTheDocumentUnchanged()
        {
            var doc = new Document();
            Placed(doc, new Element(), BuiltInCategory.OST_Walls, 0);
            var uiapp = new Autodesk.Revit.UI.UIApplication(new Autodesk.Revit.ApplicationServices.Application()) { ActiveUIDocument = new Autodesk.Revit.UI.UIDocument(doc) };
            var message = string.Empty;
            var count = doc.Elements.Count();

            Assert.Throws<System.UnauthorizedAccessException>(() =>
                new SetProjectBasePoint.Command().Execute(new Autodesk.Revit.UI.ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(count, doc.Elements.Count());
            Assert.Equal(RequestId.None, ApplicationSettings.CurrentState);
        }

        [Fact]
        public void WithNoCoordinateServerTheConversionIsRefused()
        {
            WebBL.ServerAddress = null;
            var result = WebBL.ConvertBackToWGS("6677", (1000.0, 2000.0));

            Assert.False(WebBL.IsCorrectDataFromServer(result));
            Assert.False(WebBL.IsCorrectDataFromServer(WebBL.WorkWithCoords(new CoordinateSystem { code = "6677" }, (139.7, 35.6))));
        }

        [Fact]
        public void AWgs84PointOnAUtmZonesCentralMeridianIsPlacedAtTheEasting500000m()
        {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = CoordinateServer.Program.Start(port);
            WebBL.ServerAddress = "http://localhost:" + port + "/";
            try
            {
                CoordinateSystem zone31 = MainBL.GetCoordinateSystems().Single(cs => cs.code == "32631");
                double Easting(double lon)
                {
                    var doc = new Document();
                    SetProjectBasePointBL.SetProjectBasePoint(new BasePointLocation(), (ResPoint)WebBL.WorkWithCoords(zone31, (lon, 45.0)), zone31, doc, XYZ.Zero, 0);
                    return doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero).EastWest * 0.3048;
                }

                Assert.Equal(500000, Easting(3.0), 3);
                Assert.Equal(578815.303, Easting(4.0), 3);
            }
            finally
            {
                server.Stop();
                WebBL.ServerAddress = null;
            }
        }

        [Fact]
        public void MovingTheBasePointLiftsModelAndViewsButNotTheBasePoint()
        {
            var doc = new Document();
            var wall = Placed(doc, new Element { Pinned = true }, BuiltInCategory.OST_Walls, 0);
            var basePoint = Placed(doc, new Element(), BuiltInCategory.OST_ProjectBasePoint, 0);
            var note = Placed(doc, new Element(), BuiltInCategory.OST_TextNotes, 1);
            var planType = doc.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.FloorPlan });
            var plan = Placed(doc, new Element { TypeId = planType.Id }, null, 0);

            MovingElement[] wrong = MovingBL.MoveElements(doc, 2.5);

            Assert.Empty(wrong);
            Assert.Equal(2.5, ((LocationPoint)wall.Location).Point.Z);
            Assert.True(wall.Pinned);
            Assert.Equal(0, ((LocationPoint)basePoint.Location).Point.Z);
            Assert.Equal(3.5, ((LocationPoint)note.Location).Point.Z);
            Assert.Equal(2.5, ((LocationPoint)plan.Location).Point.Z);
        }

        [Fact]
        public void AnElementThatStaysBehindIsReportedAndShownAsAFailure()
        {
            var doc = new Document();
            Placed(doc, new Element(), BuiltInCategory.OST_Walls, 0);
            var stuck = Placed(doc, new Element(), BuiltInCategory.OST_Floors, 0, new Location());
            _ = Started.Value;

            MovingElement[] wrong = MovingBL.MoveElements(doc, 2.5);
            MovingBL.ShowWrongElementsMessage(doc, wrong);

            Assert.Equal(new[] { stuck.Id }, wrong.Select(x => x.Id));
            Assert.Equal(new[] { stuck.Id }, doc.PostedFailures.Single().GetFailingElements());
        }

        [Fact]
        public void ARequestIsTakenOnlyOnce()
        {
            var request = new Request();
            request.Make(RequestId.MainMode);

            Assert.Equal(RequestId.MainMode, request.Take());
            Assert.Equal(RequestId.None, request.Take());
        }

        [Fact]
        public void CoordinatesInMetresAreShownInMillimetresThroughTheUnitConnector()
        {
            var point = new BasePointLocation { EastWest = 1.5, NorthSouth = -2 };
            var (lon, lat) = MainBL.GetPointInCSUnits(new Document(), "УУ метры", point);
            Assert.Equal(1500, lon, 6);
            Assert.Equal(-2000, lat, 6);
        }

        [Fact]
        public void ABasePointWithNoBoxInTheActiveViewIsReadAtItsPosition()
        {
            var doc = new Document();
            doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_ProjectBasePoint), Position = new XYZ(3, 4, 5) });

            var pbp = MainBL.GetPBPPhysicalCoords(doc);

            Assert.Equal((3.0, 4.0, 5.0), (pbp.EastWest, pbp.NorthSouth, pbp.Elevation));
        }
    }
}

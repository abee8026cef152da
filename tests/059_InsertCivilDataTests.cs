using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.SynchronisationManagerNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.ExternalAppNS;
using InsertCivilData.IoC;
using MaterialBrowser.Commands;
using RhimoImport.ExternalCommands;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using Xunit;

namespace EnvLoader.Tests
{
    public class InsertCivilDataTests
    {
        private class CountingHandler : IExternalEventHandler
        {
            public int Runs;
            public void Execute(UIApplication app) => Runs++;
            public string GetName() => "counting";
        }

        private static T Add<T>(Document doc, T element) where T : Element
        {
            using (var t = new Transaction(doc, "add"))
            {
                t.Start();
                doc.AddElement(element);
                t.Commit();
            }
            return element;
        }

        [Fact]
        public void Application_FollowsSynchronisationWithCentral_UntilShutdown()
        {
            var host = new UIControlledApplication();
            var app = new ExternalApp();
            var doc = new Document();

            Assert.Equal(Result.Succeeded, app.OnStartup(host));
            var synchronisation = IoCContainer.ResolveMain<ISynchronisationManager>();
            host.ControlledApplication.RaiseSynchronizing(doc, false);
            Assert.True(synchronisation.IsSynchronising);
            host.ControlledApplication.RaiseSynchronizing(doc, true);
            Assert.False(synchronisation.IsSynchronising);

            Assert.Equal(Result.Succeeded, app.OnShutdown(host));
            Assert.Equal(0, host.ControlledApplication.SubscriberCount("DocumentSynchronizingWithCentral"));
        }

        [Fact]
        public void RhinoImportCommand_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = string.Empty;

            Assert.Equal(Result.Failed, new RhimoImportCommand().Execute(data, ref message, new ElementSet()));
            Assert.Empty(doc.Elements);
        }

        [Fact]
        public void RhinoObject_KeepsItsShapesPlacesAndHost_WhileTheShapesStand()
        {
            var doc = new Document();
            var wall = Add(doc, new Wall());
            var symbol = Add(doc, new FamilySymbol { Category = new Category(BuiltInCategory.OST_GenericModel) });
            FamilyInstance hosted;
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                hosted = doc.Create.NewFamilyInstance(new XYZ(1, 2, 3), symbol, wall, StructuralType.NonStructural);
                t.Commit();
            }
            var loose = Add(doc, new DirectShape());
            loose.Location = new LocationPoint(new XYZ(5, 5, 0));
            var rhinoObject = new RhinoObject { Doc = doc, Shapes = new List<ElementId> { hosted.Id, loose.Id } };

            rhinoObject.SetHostId();
            rhinoObject.SetLocations();

            Assert.Equal(wall.Id, rhinoObject.FamilyInstanceHostId);
            Assert.Equal(2, rhinoObject.Locations.Count);
            Assert.True(rhinoObject.Locations[0].IsAlmostEqualTo(new XYZ(1, 2, 3)));
            Assert.True(rhinoObject.Locations[1].IsAlmostEqualTo(new XYZ(5, 5, 0)));
            var unhosted = new RhinoObject { Doc = doc, Shapes = new List<ElementId> { loose.Id } };
            unhosted.SetHostId();
            Assert.Null(unhosted.FamilyInstanceHostId);
        }

        [Fact]
        public void RhinoObject_PlacedAsAToposolid_TakesTheTypeItsShapeHasNow()
        {
            var doc = new Document();
            var level = Add(doc, new Level());
            var oldType = Add(doc, new ToposolidType());
            var newType = Add(doc, new ToposolidType());
            Toposolid shape;
            using (var t = new Transaction(doc, "topo"))
            {
                t.Start();
                shape = Toposolid.Create(doc, new List<XYZ> { XYZ.Zero, XYZ.BasisX, XYZ.BasisY }, newType.Id, level.Id);
                t.Commit();
            }
            var rhinoObject = new RhinoObject { Doc = doc, Shapes = new List<ElementId> { shape.Id }, TopoSolidTypeId = oldType.Id };

            rhinoObject.UpdateFloorAndToposolid();

            Assert.Equal(newType.Id, rhinoObject.TopoSolidTypeId);
        }

        [Fact]
        public void SavedLayers_GiveBackTheShapesOfEveryObject_NotOnlyOnePerTopLayer()
        {
            var site = new LayerElement("Site");
            foreach (var (name, shapeId) in new[] { ("Road", 11L), ("Kerb", 12L) })
            {
                var rhinoObject = new RhinoObject { Name = name, Category = "Breps", RhinoIds = new List<Guid> { Guid.NewGuid() }, Shapes = new List<ElementId> { new ElementId(shapeId) } };
                site.Items.Add(new LayerElement(name) { Level = 1, RhinoObject = rhinoObject });
            }

            var restored = Utilities.DerializeFromJSON(Utilities.SerializeToJSON(new List<LayerElement> { site }));

            var objects = LayerTreeHelper.GetRhinoObjectsFromTree(restored);
            Assert.Equal(new[] { 11L, 12L }, objects.Select(o => o.Shapes.Single().Value));
        }

        [Fact]
        public void LinesCheck_PassesAnObjectWhoseShapeWasDeleted()
        {
            var doc = new Document();
            var gone = new RhinoObject { Shapes = new List<ElementId> { new ElementId(404L) } };
            var checker = new CanCreateChecker(doc, new List<RhinoObject> { gone });

            Assert.True(checker.CanAllBeInLinesCategory());
            Assert.True(checker.CanAllBeInLinesCategory(gone));
        }

        [Fact]
        public void DuplicateSegments_CoversTheWholeCurve_OnAUnitDomain()
        {
            var curve = new Rhino.Geometry.LineCurve(new Rhino.Geometry.Point3d(0, 0, 0), new Rhino.Geometry.Point3d(10, 0, 0));
            curve.Domain = new Rhino.Geometry.Interval(0, 1);

            var segments = new RhinoToRevitConverter(new Document()).DuplicateSegments(curve, 2.5);

            Assert.Equal(0, segments.First().PointAtStart.X, 6);
            Assert.Equal(10, segments.Last().PointAtEnd.X, 6);
            Assert.Equal(10, segments.Sum(s => s.PointAtStart.DistanceTo(s.PointAtEnd)), 6);
        }

        [Fact]
        public void MaterialBrowser_KeepsTheMaterialMadeThere_AndHandsBackAtTheNextIdleMoment()
        {
            var doc = new Document();
            var uiApp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            var handler = new CountingHandler();
            var external = ExternalEvent.Create(handler);
            using (var t = new Transaction(doc, "old"))
            {
                t.Start();
                Material.Create(doc, "Old");
                t.Commit();
            }

            MaterialBrowserManager.OpenMaterialBrowser(uiApp, external);
            Assert.Contains(RevitCommandId.LookupPostableCommandId(PostableCommand.Materials), uiApp.PostedCommands);
            using (var t = new Transaction(doc, "browser"))
            {
                t.Start();
                Material.Create(doc, "Made in the browser");
                t.Commit();
            }
            uiApp.RaiseIdling();
            ExternalEvent.ExecutePending(uiApp);
            uiApp.RaiseIdling();

            Assert.Equal("Made in the browser", MaterialBrowserManager.Material.Name);
            Assert.Equal(1, handler.Runs);
        }
    }
}

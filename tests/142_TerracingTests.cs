using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Terracing.Commands;
using Terracing.Entities;
using Terracing.Settings;
using Xunit;

namespace EnvLoader.Tests
{
    public class TerracingTests
    {
        // A plane rising from z 0 at y 0 to z 3 at y 10, 10 ft wide, as two triangles.
        private static TopographySurface Slope(Document doc) =>
            TopographySurface.Create(doc, new List<XYZ> { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 3), new XYZ(0, 10, 3) },
                new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3) });

        // A square mound 12 ft wide: its edge at z 0, a flat top 4 ft wide at z 2.
        private static TopographySurface Mound(Document doc)
        {
            var points = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(12, 0, 0), new XYZ(12, 12, 0), new XYZ(0, 12, 0), new XYZ(4, 4, 2), new XYZ(8, 4, 2), new XYZ(8, 8, 2), new XYZ(4, 8, 2) };
            var facets = new List<PolymeshFacet>();
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                facets.Add(new PolymeshFacet(i, j, 4 + j));
                facets.Add(new PolymeshFacet(i, 4 + j, 4 + i));
            }
            facets.Add(new PolymeshFacet(4, 5, 6));
            facets.Add(new PolymeshFacet(4, 6, 7));
            return TopographySurface.Create(doc, points, facets);
        }

        // What the command holds once its dialog is confirmed: the document, then the settings read from the dialog.
        private static void Settle(ProductCategory category, ElementType type, double step, string version = "2025")
        {
            var uiapp = new UIApplication(new Application { VersionNumber = version }) { ActiveUIDocument = new UIDocument(type.Document) };
            GlobalVars.Set(new ExternalCommandData(uiapp));
            TerracingSettings.Reset();
            TerracingSettings.ProductCategory = category;
            TerracingSettings.ProductType = type;
            TerracingSettings.Step = step;
        }

        private static double Top(HostObject host) =>
            HostObjectUtils.GetTopFaces(host).Select(r => host.GetGeometryObjectFromReference(r)).Cast<PlanarFace>().Single().Origin.Z;

        private static string Box(IEnumerable<XYZ> points) =>
            $"{points.Min(p => p.X):0.##},{points.Min(p => p.Y):0.##} {points.Max(p => p.X):0.##},{points.Max(p => p.Y):0.##}";

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            Slope(doc);
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            var count = doc.Elements.Count();

            Assert.Throws<System.UnauthorizedAccessException>(() =>
                new TerracingCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Equal(count, doc.Elements.Count());
        }

        [Fact]
        public void Manager_ASlopedSurfaceGetsAFloorPerStep_FlatAtTheFootOfItsBand()
        {
            var doc = new Document();
            Level.Create(doc, 0);
            var surface = Slope(doc);
            Settle(ProductCategory.Floor, doc.AddElement(new FloorType { Name = "Slab" }), 1);

            new Terracing.TerracingManager.TerracingManager(new List<Element> { surface });

            var floors = doc.Elements.OfType<Floor>().OrderBy(Top).ToList();
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, floors.Select(f => System.Math.Round(Top(f), 9)));
            Assert.Equal(new[] { "0,0 10,3.33", "0,3.33 10,6.67", "0,6.67 10,10" }, floors.Select(f => Box(f.Profile.Single().Select(c => c.GetEndPoint(0)))));
            Assert.Empty(doc.Elements.OfType<Opening>());
        }

        [Fact]
        public void Manager_ABandThatRingsAMound_IsOneFloorWithTheInnerLoopCutOut()
        {
            var doc = new Document();
            Level.Create(doc, 0);
            var surface = Mound(doc);
            Settle(ProductCategory.Floor, doc.AddElement(new FloorType { Name = "Slab" }), 1);

            new Terracing.TerracingManager.TerracingManager(new List<Element> { surface });

            var floors = doc.Elements.OfType<Floor>().OrderBy(Top).ToList();
            Assert.Equal(new[] { "0,0 12,12", "2,2 10,10" }, floors.Select(f => Box(f.Profile.Single().Select(c => c.GetEndPoint(0)))));
            var opening = Assert.Single(doc.Elements.OfType<Opening>());
            Assert.Equal(floors[0].Id, opening.Host.Id);
            Assert.Equal("2,2 10,10", Box(opening.BoundaryCurves.Cast<Curve>().Select(c => c.GetEndPoint(0))));
        }

        [Fact]
        public void Manager_TheOffsetRaisesATerrace_TheRoundOffTakesItUpToTheNextMultiple_TheOverlapWidensIt()
        {
            var doc = new Document();
            Level.Create(doc, 0);
            var surface = Slope(doc);
            Settle(ProductCategory.Floor, doc.AddElement(new FloorType { Name = "Slab" }), 1);
            TerracingSettings.OffsetFromStepElevation = 0.25;
            TerracingSettings.HeightRoundOff = 0.4;
            TerracingSettings.Overlapping = 0.5;

            new Terracing.TerracingManager.TerracingManager(new List<Element> { surface });

            // 0.25 -> 0.4, 1.25 -> 1.6, 2.25 -> 2.4; every outline 0.5 ft wider on each side.
            var floors = doc.Elements.OfType<Floor>().OrderBy(Top).ToList();
            Assert.Equal(new[] { 0.4, 1.6, 2.4 }, floors.Select(f => System.Math.Round(Top(f), 9)));
            Assert.Equal(new[] { "-0.5,-0.5 10.5,3.83", "-0.5,2.83 10.5,7.17", "-0.5,6.17 10.5,10.5" }, floors.Select(f => Box(f.Profile.Single().Select(c => c.GetEndPoint(0)))));
        }

        [Fact]
        public void Manager_RoofsTakeTheStepsToo_CeilingsOnlyFromRelease2022()
        {
            Document Terrace(ProductCategory category, ElementType type, string version)
            {
                var doc = new Document();
                Level.Create(doc, 0);
                var surface = Slope(doc);
                Settle(category, doc.AddElement(type), 1, version);
                new Terracing.TerracingManager.TerracingManager(new List<Element> { surface });
                return doc;
            }

            var roofs = Terrace(ProductCategory.Roof, new RoofType(), "2025").Elements.OfType<FootPrintRoof>();
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, roofs.Select(r => System.Math.Round(Top(r), 9)).OrderBy(z => z));
            Assert.Equal(3, Terrace(ProductCategory.Ceiling, new CeilingType(), "2022").Elements.OfType<Ceiling>().Count());
            Assert.Empty(Terrace(ProductCategory.Ceiling, new CeilingType(), "2021").Elements.OfType<Ceiling>());
        }
    }
}

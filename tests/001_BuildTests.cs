using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Terracing.Build;
using Terracing.Entities;
using Terracing.Settings;
using Xunit;

namespace EnvLoader.Tests
{
    public class BuildTests
    {
        private static CurveLoop Square(double min, double max, double z) =>
            CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(new XYZ(min, min, z), new XYZ(max, min, z)), Line.CreateBound(new XYZ(max, min, z), new XYZ(max, max, z)),
                Line.CreateBound(new XYZ(max, max, z), new XYZ(min, max, z)), Line.CreateBound(new XYZ(min, max, z), new XYZ(min, min, z)),
            });

        [Fact]
        public void CreateFloors_AnOuterLoopMakesAFloorAtZ_ALoopMarkedAsHoleIsCutFromIt()
        {
            // The contour levels as the dynamic slicer hands them on: Item2 tells a hole.
            var doc = new Document();
            var source = Level.Create(doc, 0);
            var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
            GlobalVars.Set(new ExternalCommandData(uiapp));
            TerracingSettings.Reset();
            TerracingSettings.ProductType = doc.AddElement(new FloorType());
            var level = new ContourLevel(new List<(CurveLoop, bool)> { (Square(0, 10, 0), false), (Square(3, 6, 0), true) });

            BuildDynamicMesh.CreateFloors(source, new List<ContourLevel> { level }, 2.5);

            var floor = Assert.Single(doc.Elements.OfType<Floor>());
            Assert.Equal(new XYZ(10, 10, 0).ToString(), floor.Profile.Single().Select(c => c.GetEndPoint(0)).OrderBy(p => p.X + p.Y).Last().ToString());
            var top = HostObjectUtils.GetTopFaces(floor).Select(r => floor.GetGeometryObjectFromReference(r)).Cast<PlanarFace>().Single();
            Assert.Equal(2.5, top.Origin.Z, 9);
            var opening = Assert.Single(doc.Elements.OfType<Opening>());
            Assert.Equal(floor.Id, opening.Host.Id);
            Assert.Equal(new XYZ(6, 6, 0).ToString(), opening.BoundaryCurves.Cast<Curve>().Select(c => c.GetEndPoint(0)).OrderBy(p => p.X + p.Y).Last().ToString());
        }

        [Fact]
        public void HeightRoundOff_KeepsAHeightAlreadyOnAStep()
        {
            // 2.1 / 0.3 comes out a hair above 7 in floating point.
            var doc = new Document();
            GlobalVars.Set(new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) }));
            TerracingSettings.Reset();
            TerracingSettings.HeightRoundOff = GlobalVars.clOldConnector.ConvertToInternalUnits(doc, 0.3, InternalUnitType.Length);
            double height = GlobalVars.clOldConnector.ConvertToInternalUnits(doc, 2.1, InternalUnitType.Length);

            Assert.Equal(height, BuildDynamicMesh.HeightRoundOff(doc, height), 9);
        }
    }
}

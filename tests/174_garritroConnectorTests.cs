using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using garritroConnector;
using Xunit;

namespace EnvLoader.Tests
{
    public class GarritroConnectorTests
    {
        internal static CurveLoop Square(double x0, double size)
        {
            var p = new[] { new XYZ(x0, x0, 0), new XYZ(x0 + size, x0, 0), new XYZ(x0 + size, x0 + size, 0), new XYZ(x0, x0 + size, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        // A toposolid over the square 0..10 and a floor over 20..30.
        internal static (Toposolid topo, Floor floor) Ground(Document doc)
        {
            var type = doc.AddElement(new ToposolidType(1.0, false));
            using (var t = new Transaction(doc, "ground"))
            {
                t.Start();
                var topo = Toposolid.Create(doc, new List<CurveLoop> { Square(0, 10) }, type.Id, ElementId.InvalidElementId);
                var floor = Floor.Create(doc, new List<CurveLoop> { Square(20, 10) }, ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
                return (topo, floor);
            }
        }

        [Fact]
        public void TheConnectorTellsToposolidsApartAndHandsOutTheirSolids()
        {
            var doc = new Document();
            var (topo, floor) = Ground(doc);
            Assert.True(GarritroConnectorStatic.IsTopoSolid(topo));
            Assert.False(GarritroConnectorStatic.IsTopoSolid(floor));
            var solid = Assert.IsType<Solid>(Assert.Single(GarritroConnectorStatic.GetListToposolidGeometryObject(topo)));
            Assert.Equal(100, solid.Volume, 6);
            Assert.Throws<InvalidCastException>(() => GarritroConnectorStatic.GetListToposolidGeometryObject(floor));
        }

        [Fact]
        public void ThePickFilterTakesTerrainFloorsAndRoofsButNoWalls()
        {
            var doc = new Document();
            var (topo, floor) = Ground(doc);
            var filter = GarritroConnectorStatic.GetSelectionFilter(doc);
            Assert.True(filter.AllowElement(topo));
            Assert.True(filter.AllowElement(floor));
            Assert.True(filter.AllowElement(new FootPrintRoof()));
            Assert.True(filter.AllowElement(new TopographySurface()));
            Assert.False(filter.AllowElement(new Wall()));
        }
    }
}

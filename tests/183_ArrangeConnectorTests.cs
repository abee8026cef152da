using System.Collections.Generic;
using Autodesk.Revit.DB;
using ArrangeConnector;
using Xunit;

namespace EnvLoader.Tests
{
    public class ArrangeConnectorTests
    {
        [Theory]
        [InlineData("2023", false)]
        [InlineData("2024", true)]
        public void From2024ToposolidsAreTerrainThatWallsAreArrangedOn(string version, bool after24)
        {
            var doc = new Document();
            var (topo, floor) = GarritroConnectorTests.Ground(doc);
            doc.Application.VersionNumber = version;
            Assert.Equal(after24, ArrangeConnectorStatic.IsElementAffectingWall(topo));
            Assert.Equal(after24, ArrangeConnectorStatic.GetSelectionFilter(doc).AllowElement(topo));
            Assert.Equal(after24, ArrangeConnectorStatic.GetToposolidFilter(doc) != null);
            Assert.Equal(after24 ? 4 : 0, ArrangeConnectorStatic.GetTopoSolidGeometry(doc, -1, -1, 11, 11, new List<ElementId>()).Count);
            Assert.True(ArrangeConnectorStatic.IsElementAffectingWall(floor));
            Assert.False(ArrangeConnectorStatic.GetSelectionFilter(doc).AllowElement(new Wall()));
        }

        [Fact]
        public void OnlyTopEdgesThatReachTheBoxOfElementsNotHiddenAreHandedOut()
        {
            var doc = new Document();
            var (topo, floor) = GarritroConnectorTests.Ground(doc); // the floor's top edges run over 20..30 at height 0
            var none = new List<ElementId>();
            Assert.Equal(4, ArrangeConnectorStatic.GetFloorGeometry(doc, 0, 0, 40, 40, none).Count);
            Assert.Equal(3, ArrangeConnectorStatic.GetFloorGeometry(doc, 25, 0, 40, 40, none).Count); // the edge at x = 20 lies left of the box
            Assert.Empty(ArrangeConnectorStatic.GetFloorGeometry(doc, 31, 0, 40, 40, none));
            Assert.Empty(ArrangeConnectorStatic.GetFloorGeometry(doc, 0, 0, 40, 40, new List<ElementId> { floor.Id }));
            Assert.Equal(4, ArrangeConnectorStatic.GetTopoSolidGeometry(doc, 0, 0, 40, 40, none).Count);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UEConnAfter24;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    public class UEConnAfter24Tests
    {
        internal static Toposolid NewToposolid(Document doc, double size)
        {
            var type = doc.AddElement(new ToposolidType(1.0, false));
            using (var t = new Transaction(doc))
            {
                t.Start();
                var topo = Toposolid.Create(doc, new List<CurveLoop> { Square(size) }, type.Id, ElementId.InvalidElementId);
                t.Commit();
                return topo;
            }
        }

        [Fact]
        public void GetTopoLines_TakesTheToposolidsBottomThenTopEdges_AndTheTerrainsMeshEdges_ReachingIntoTheBox()
        {
            var doc = new Document();
            var topo = NewToposolid(doc, 6);
            var terrain = Terrain(doc);

            var solidLines = After24.GetTopoLines(new List<ElementId> { topo.Id }, doc, 10, -1, 10, -1);
            var terrainLines = After24.GetTopoLines(new List<ElementId> { terrain.Id }, doc, 10, -1, 10, -1);
            var clipped = After24.GetTopoLines(new List<ElementId> { topo.Id }, doc, 10, 5, 10, -1);

            Assert.Equal(8, solidLines.Count);
            Assert.True(solidLines.Take(4).All(c => c.GetEndPoint(0).Z < solidLines[4].GetEndPoint(0).Z));
            Assert.Equal(6, terrainLines.Count);
            // With the box from X 5 on, the edge along X = 0 stays out, top and bottom.
            Assert.Equal(6, clipped.Count);
        }
    }
}

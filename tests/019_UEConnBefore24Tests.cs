using System.Collections.Generic;
using Autodesk.Revit.DB;
using UEConnBefore24;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    public class UEConnBefore24Tests
    {
        [Fact]
        public void GetTopoLines_TakesEveryTriangleEdgeOfTheTerrain_ButNoToposolid()
        {
            var doc = new Document();
            var terrain = Terrain(doc);
            var topo = UEConnAfter24Tests.NewToposolid(doc, 6);

            // Two triangles: the shared diagonal comes once from each.
            Assert.Equal(6, Before24.GetTopoLines(new List<ElementId> { terrain.Id }, doc, 10, -1, 10, -1).Count);
            Assert.Empty(Before24.GetTopoLines(new List<ElementId> { topo.Id }, doc, 10, -1, 10, -1));
        }
    }
}

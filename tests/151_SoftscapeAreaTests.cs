using Autodesk.Revit.DB;
using SoftscapeArea;
using Xunit;

namespace EnvLoader.Tests
{
    // 151_SoftscapeArea: the planting area sketch tool. No part holds a command or application that starts it, and its
    // request handler, controllers and window wait for classes that no part holds (see README); the test covers the pick
    // step's rule that is in: which hosts an area can be drawn on.
    public class SoftscapeAreaTests
    {
        [Fact]
        public void TheHostPick_TakesAFloor_NotAWall_NorAFloorTheToolHasMarked()
        {
            var doc = new Document();
            var floor = doc.AddElement(new Floor());
            var marked = doc.AddElement(new Floor());
            var wall = doc.AddElement(new Wall());
            using (var t = new Transaction(doc, "mark"))
            {
                t.Start();
                SchemaStorage.EnsureEntity(marked);
                t.Commit();
            }

            var filter = new HorizontalSurfaceFilter();

            Assert.True(filter.AllowElement(floor));
            Assert.False(filter.AllowElement(marked));
            Assert.False(filter.AllowElement(wall));
        }
    }
}

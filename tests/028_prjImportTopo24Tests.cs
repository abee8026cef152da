using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using prjImportTopo24;
using Xunit;

namespace EnvLoader.Tests
{
    public class ImportTopo24Tests
    {
        private static readonly List<XYZ> Survey = new List<XYZ> { new XYZ(10, 0, 1), new XYZ(20, 0, 2), new XYZ(20, 10, 3), new XYZ(10, 10, 2) };

        [Fact]
        public void TheImportCreatesAToposolidOfTheFirstTypeAndTurnsItAboutTheOrigin()
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType(1.0, false));
            doc.AddElement(new ToposolidType(2.0, false));
            var level = doc.AddElement(new Level { Elevation = 0 });

            // as 057's import: created, then turned by the project's north angle, each in its own transaction
            var id = ToposolidCreator.Run(doc, Survey, level.Id, true);
            ToposolidRotator.Run(doc, id, Math.PI / 2, true);

            var topo = (Toposolid)doc.GetElement(id);
            Assert.Equal(type.Id, topo.GetTypeId());
            Assert.Equal(level.Id, topo.LevelId);
            var box = topo.get_BoundingBox(null);
            Assert.Equal(-10, box.Min.X, 6); // (10..20, 0..10) turned a quarter about the origin, not about its middle
            Assert.Equal(0, box.Max.X, 6);
            Assert.Equal(10, box.Min.Y, 6);
            Assert.Equal(20, box.Max.Y, 6);
        }

        [Fact]
        public void WithoutItsOwnTransactionTheCallerMustHaveOneOpen()
        {
            var doc = new Document();
            doc.AddElement(new ToposolidType(1.0, false));
            var level = doc.AddElement(new Level());
            Assert.Throws<Autodesk.Revit.Exceptions.InvalidOperationException>(() => ToposolidCreator.Run(doc, Survey, level.Id, false));
            using (var t = new Transaction(doc, "import"))
            {
                t.Start();
                Assert.NotNull(doc.GetElement(ToposolidCreator.Run(doc, Survey, level.Id, false)));
                t.Commit();
            }
        }
    }
}

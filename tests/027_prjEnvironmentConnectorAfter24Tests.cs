using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using prjEnvironmentConnector;
using prjEnvironmentConnectorAfter24;
using TestExtractingScetchLines;
using TestExtractingScetchLines.ExtensibleStorage;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Surface profile storage")] // the storage schemas are registered once per session
    public class EnvironmentConnectorAfter24Tests
    {
        private static Toposolid NewToposolid(Document doc)
        {
            var type = doc.AddElement(new ToposolidType(1.0, false));
            var p = new[] { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            using (var t = new Transaction(doc))
            {
                t.Start();
                var topo = Toposolid.Create(doc, new List<CurveLoop> { loop }, type.Id, ElementId.InvalidElementId);
                t.Commit();
                return topo;
            }
        }

        // Gives the element's sketch (a new one when it has none) one sketch line that carries the given parameter set to the value.
        private static void AddSketchLine(Element owner, BuiltInParameter parameterId, int value)
        {
            var doc = owner.Document;
            var sketchId = owner.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault() ?? doc.AddElement(new Sketch { OwnerId = owner.Id }).Id;
            var line = doc.AddElement(new CurveElement { DependsOnId = sketchId });
            line.AddParameter(new Parameter(new InternalDefinition("sketch", parameterId), StorageType.Integer)).Set(value);
        }

        private static Autodesk.Revit.UI.Selection.Selection Select(Document doc, params Element[] elements)
        {
            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(elements.Select(e => e.Id).ToList());
            return uidoc.Selection;
        }

        [Fact]
        public void Connector_ShowsTheTopoButtonsForASelectedToposolidWithoutSlopeLines()
        {
            var doc = new Document();
            var topo = NewToposolid(doc);

            Assert.True(EnvironmentConnectorStatic.NeedTopoButtonsDoVisibleInModifyPanel(doc, Select(doc, topo)));
            Assert.True(EnvironmentConnectorStatic.NeedMatchRefButtonDoVisibleInModifyPanel(doc, Select(doc, topo)));
            Assert.False(EnvironmentConnectorStatic.NeedFloorToToposolidConverterDoVisible(doc, Select(doc, topo)));
        }

        [Theory]
        [InlineData(BuiltInParameter.CURVE_IS_SLOPE_DEFINING, 1, true)]
        [InlineData(BuiltInParameter.CURVE_IS_SLOPE_DEFINING, 0, false)]
        [InlineData(BuiltInParameter.ROOF_CURVE_IS_SLOPE_DEFINING, 1, true)]
        [InlineData(BuiltInParameter.SKETCH_LINE_ARROW_TYPE, 0, true)]
        public void HasDefineSlopeElement_SlopedLinesAndArrowsInTheSketchCount(BuiltInParameter parameterId, int value, bool expected)
        {
            var doc = new Document();
            var topo = NewToposolid(doc);
            AddSketchLine(topo, parameterId, value);

            Assert.Equal(expected, After24.HasDefineSlopeElement(topo));
            Assert.Equal(!expected, After24.NeedTopoButtonsDoVisibleInModifyPanel(topo));
            Assert.Equal(!expected, After24.NeedMatchRefButtonDoVisibleInModifyPanel(new List<Element> { topo }));
        }

        [Fact]
        public void TopoButtons_NeedAModifiableToposolidButAnyTopographySurface()
        {
            var doc = new Document();
            var topo = NewToposolid(doc);
            topo.IsModifiable = false;
            var surface = doc.AddElement(new TopographySurface());

            Assert.False(After24.NeedTopoButtonsDoVisibleInModifyPanel(topo));
            Assert.True(After24.NeedTopoButtonsDoVisibleInModifyPanel(surface));
            Assert.False(After24.NeedTopoButtonsDoVisibleInModifyPanel(doc.AddElement(new Floor())));
            Assert.False(After24.NeedMatchRefButtonDoVisibleInModifyPanel(new List<Element>()));
        }

        [Fact]
        public void FloorConverter_ShowsOnlyForOneFloorWithoutSlopeLines()
        {
            var doc = new Document();
            var floor = doc.AddElement(new Floor());
            var other = doc.AddElement(new Floor());
            var sloped = doc.AddElement(new Floor());
            AddSketchLine(sloped, BuiltInParameter.SKETCH_LINE_ARROW_TYPE, 0);

            Assert.True(EnvironmentConnectorStatic.NeedFloorToToposolidConverterDoVisible(doc, Select(doc, floor)));
            Assert.False(EnvironmentConnectorStatic.NeedFloorToToposolidConverterDoVisible(doc, Select(doc, floor, other)));
            Assert.False(EnvironmentConnectorStatic.NeedFloorToToposolidConverterDoVisible(doc, Select(doc, sloped)));
        }

        [Fact]
        public void SurfaceProfileStartUp_RegistersTheThreeUpdatersOnStoredTopos_AndShutdownRemovesThem()
        {
            var app = new UIControlledApplication();
            After24.SurfaceProfileRunOnStartUp(app);
            try
            {
                var names = UpdaterRegistry.GetRegisteredUpdaters().Select(u => u.GetUpdaterName()).ToList();
                Assert.Contains("SectionUpdater", names);
                Assert.Contains("TopoChangeUpdater", names);
                var change = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterName() == "TopoChangeUpdater");
                var delete = UpdaterRegistry.GetRegisteredUpdaters().Single(u => u.GetUpdaterId().GetGUID() == new System.Guid(TestExtractingScetchLines.Common.Data.UpdaterTopoDeleteGuid));
                Assert.Equal("Any|Addition", UpdaterRegistry.GetTriggers(change.GetUpdaterId()).Single().Change.Kind);
                Assert.Equal("Deletion", UpdaterRegistry.GetTriggers(delete.GetUpdaterId()).Single().Change.Kind);

                // The topo triggers fire only for terrain that carries the surface profile's lines.
                var doc = new Document();
                var stored = NewToposolid(doc);
                var bare = NewToposolid(doc);
                TopoStorage.AddLines(stored, new List<CurveElement> { doc.AddElement(new CurveElement()) });
                var filter = UpdaterRegistry.GetTriggers(change.GetUpdaterId()).Single().Filter;
                Assert.True(filter.PassesFilter(stored));
                Assert.False(filter.PassesFilter(bare));
            }
            finally
            {
                new App().OnShutdown(app);
            }
            Assert.DoesNotContain(UpdaterRegistry.GetRegisteredUpdaters(), u => u.GetUpdaterName() == "TopoChangeUpdater");
        }
    }
}

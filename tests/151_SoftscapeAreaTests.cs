using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SoftscapeArea;
using Xunit;

namespace EnvLoader.Tests
{
    // 151_SoftscapeArea: the planting area sketch tool. No part holds a command or application that starts it, and its
    // request handler, controllers and window wait for classes that no part holds (see README); the tests cover the pick
    // step's rule that is in (which hosts an area can be drawn on), the layer alignment and the merge of drawn loops.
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

        [Fact]
        public void AnAreaAlignedToTheCoreTop_SitsTheFinishLayersAboveTheCoreBelowTheFloorsLevelOffset()
        {
            var doc = new Document();
            var type = doc.AddElement(new FloorType { Name = "Lawn on slab" });
            var structure = CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer>
            {
                new CompoundStructureLayer(0.05, MaterialFunctionAssignment.Finish1, ElementId.InvalidElementId),
                new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Substrate, ElementId.InvalidElementId),
                new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId),
            });
            structure.StructuralMaterialIndex = 2;
            type.SetCompoundStructure(structure);
            Floor floor;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { FilledRegionMyTests.Square(8) }, type.Id, ElementId.InvalidElementId);
                t.Commit();
            }

            CompoundStructureHelper.ApplyLayerWidth(floor, DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType.CoreTop);

            Assert.Equal(0.15, floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble(), 6);
        }

        private static LoopNode Square(double x, double y, double size, Guid group)
        {
            var p = new[] { new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            return new LoopNode(loop, new EnvPlantingSettings(), group);
        }

        // Two overlapping loops of one planting group become one area: their union.
        [Fact]
        public void MergeGroups_OverlappingLoopsOfOneGroup_BecomeTheirUnion()
        {
            var group = Guid.NewGuid();

            var primary = TreeMerger.MergeGroups(new List<LoopNode> { Square(0, 0, 1, group), Square(0.5, 0.5, 1, group) }).GetPrimaryNodes();

            var node = Assert.Single(primary);
            Assert.Equal(1.75, CurveLoopGeometry.GetLoopArea(node.GetOutline()), 6);
        }

        // Loops that do not meet stay two areas, whole.
        [Fact]
        public void MergeGroups_SeparateLoops_StayApart()
        {
            var group = Guid.NewGuid();

            var primary = TreeMerger.MergeGroups(new List<LoopNode> { Square(0, 0, 1, group), Square(3, 0, 1, group) }).GetPrimaryNodes();

            Assert.Equal(2, primary.Count);
            Assert.All(primary, n => Assert.Equal(1.0, CurveLoopGeometry.GetLoopArea(n.GetOutline()), 6));
        }
    }
}

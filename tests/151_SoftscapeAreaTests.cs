using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using SoftscapeArea;
using SoftscapeArea.Entities.Groups;
using SoftscapeArea.Handlers;
using Xunit;

namespace EnvLoader.Tests
{
    // 151_SoftscapeArea: the planting area sketch tool. Its start (SoftscapeAreaCommand) raises the tool's external event,
    // whose handler creates the window's controller; the window (WPF) does not open under Mono and the stand-in cancels every
    // pick, so the tests take the controller's steps behind it: the planting areas made from picked loops, and the rules they
    // rest on (which hosts an area can be drawn on, the layer alignment, the merge and the offset of loops).
    [Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event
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

        // A loop too small to keep is left out of the merge of offset loops; the others still merge by their own places.
        [Fact]
        public void MergeOffsetLoops_ALoopTooSmallToKeep_LeavesTheOthersWhole()
        {
            var group = Guid.NewGuid();

            var loops = SoftscapeArea.CurveLoopOffsetter.MergeOffsetLoops(new List<LoopNode> { Square(0, 0, 1e-7, group), Square(0, 0, 1, group), Square(3, 0, 1, group) }, null);

            Assert.Equal(2, loops.Count);
            Assert.All(loops, l => Assert.Equal(1.0, CurveLoopGeometry.GetLoopArea(l), 3));
        }

        // A group whose floor type alone was changed counts as changed, so its host is made again (IsSameData).
        [Fact]
        public void IsSameData_AGroupWhoseFloorTypeAloneChanged_IsAChange()
        {
            var stored = new BoundaryDescriptor { GuidValue = "mix", Name = "Lawn", FloorId = "lawn-type" };

            Assert.True(PlantingGroupBuilder.IsSameData(new BoundaryDescriptor { GuidValue = "mix", Name = "Lawn", FloorId = "lawn-type" }, stored));
            Assert.False(PlantingGroupBuilder.IsSameData(new BoundaryDescriptor { GuidValue = "mix", Name = "Lawn", FloorId = "shrub-type" }, stored));
        }

        // The start: the command sets the session up and raises the tool's event; at the host's idle moment its handler
        // creates the window's controller and view model on the document (the four boundary styles, the free sketch chosen)
        // and shows the window, which does not open under Mono: the handler reports it in its error dialog and closes the tool.
        [Fact]
        public void TheCommand_RaisesTheToolsEvent_WhoseHandlerCreatesTheWindowsControllerAndViewModel()
        {
            var document = new Document();
            document.ActiveView = document.AddElement(new ViewPlan { Name = "Level 1" });
            var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) };
            string message = string.Empty;

            Assert.Equal(Result.Succeeded, new SoftscapeAreaCommand().Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet()));
            var handler = (RequestHandler)typeof(RevitEventBridge).GetField("requestHandler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var dialogs = new List<string>();
            Updtr.Tests.UiThread.Run(() =>
            {
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList().ForEach(f => { dialogs.Add(f.Text); f.Close(); });
                    timer.Start();
                    ExternalEvent.ExecutePending(uiApplication);
                }
            });

            var viewModel = ((SoftscapeWindowController)typeof(RequestHandler).GetField("_windowController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler)).GetViewModel();
            viewModel.Cleanup();
            Assert.Same(document, viewModel.Doc);
            Assert.Equal(4, viewModel.BoundaryStyles.Count);
            Assert.Equal(BoundaryStyleType.None, viewModel.SelectedBoundaryStyle.BoundaryName.RealName);
            Assert.Single(dialogs);
            Assert.False(AppConfig.IsEnabled());
        }

        private static EnvPlantingSettings Group(Document document, FloorType floorType, string name, double gap)
        {
            var group = new EnvPlantingGroup(document, null)
            {
                GuidValue = Guid.NewGuid().ToString(),
                Name = name,
                FloorRepresentation = new EnvGroupFloor { Id = floorType.Id, Name = floorType.Name },
                AlignWithOption = new DisplayItem<GroupNameLogicType> { RealName = GroupNameLogicType.FinishTop },
                PlacingMethod = new DisplayItem<DisperseElementsNew.Common.PlacingMethod> { RealName = DisperseElementsNew.Common.PlacingMethod.Dense },
            };
            return new EnvPlantingSettings(group, BoundaryStyleType.None, gap);
        }

        // The tool's finish: the loops picked become planting areas, one floor of its group's type per planting group (two
        // overlapping loops of one group make one floor of their union), on the view's level.
        [Fact]
        public void CreateGroupsFromSelection_MakesOneFloorOfItsTypePerPlantingGroup()
        {
            var document = new Document();
            var level = document.AddElement(new Level { Name = "Level 1" });
            document.ActiveView = ViewPlan.Create(document, ElementId.InvalidElementId, level.Id);
            var lawn = document.AddElement(new FloorType { Name = "Lawn" });
            var shrubs = document.AddElement(new FloorType { Name = "Shrubs" });
            var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) };
            var controller = new RequestController(uiApplication);
            var lawnGroup = Group(document, lawn, "Lawn", 0);
            var shrubGroup = Group(document, shrubs, "Shrubs", 0);
            Guid lawnId = Guid.NewGuid(), shrubId = Guid.NewGuid();
            UndoHistory.RecordEntry(new List<LoopNode>
            {
                new LoopNode(Square(0, 0, 10, lawnId).GetOutline(), lawnGroup, lawnId),
                new LoopNode(Square(5, 5, 10, lawnId).GetOutline(), lawnGroup, lawnId),
                new LoopNode(Square(30, 0, 4, shrubId).GetOutline(), shrubGroup, shrubId),
            }, "picked");

            controller.CreateGroupsFromSelection();

            var floors = new FilteredElementCollector(document).OfClass(typeof(Floor)).Cast<Floor>().ToList();
            Assert.Equal(2, floors.Count);
            var lawnFloor = Assert.Single(floors, f => f.GetTypeId() == lawn.Id);
            var shrubFloor = Assert.Single(floors, f => f.GetTypeId() == shrubs.Id);
            Assert.Equal(175.0, CurveLoopGeometry.GetLoopArea(Assert.Single(lawnFloor.Profile)), 3);
            Assert.Equal(16.0, CurveLoopGeometry.GetLoopArea(Assert.Single(shrubFloor.Profile)), 3);
            Assert.Equal(level.Id, lawnFloor.LevelId);
        }

        // A planting area keeps its boundary gap inside the outline drawn: the host's outline shrinks by the gap, and an
        // opening's grows by it (BoundaryBuilder.OffsetLoop, which the host of each group is made with).
        [Fact]
        public void OffsetLoop_ShrinksAnAreaByItsGap_AndGrowsAnOpeningByIt()
        {
            var builder = new BoundaryBuilder(new EnvPlantingSettings(null, BoundaryStyleType.None, 1.0));
            var square = Square(0, 0, 10, Guid.NewGuid()).GetOutline();

            Assert.Equal(64.0, CurveLoopGeometry.GetLoopArea(builder.OffsetLoop(square, false)), 3);
            Assert.Equal(144.0, CurveLoopGeometry.GetLoopArea(builder.OffsetLoop(square, true)), 3);
        }
    }
}

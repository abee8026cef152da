using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ViewRangeControl.Common;
using ViewRangeControl.Entities;
using ViewRangeControl.Handlers;
using Xunit;

namespace EnvLoader.Tests
{
    public class ViewRangeControlTests
    {
        private static ViewRangeManagement Plane(PlanViewPlane plane, ElementId levelId, double? offset = null, bool associated = false) =>
            new ViewRangeManagement { PlanViewPlane = plane, LevelId = levelId, Offset = offset ?? 0, SetOffset = offset.HasValue, AssociatedLevel = associated };

        // What the range window hands on (the plans and the four planes: top, bottom, cut, depth), then the host runs the command's event handler.
        private static void Apply(Document doc, List<ViewPlan> plans, params ViewRangeManagement[] planes)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            GlobalVars.Set(new ExternalCommandData(uiapp));
            ViewRangeSettings.ViewPlans = plans;
            ViewRangeSettings.ListViewRange = new List<ViewRangeManagement>(planes);
            try
            {
                new ViewRangeExternalHandler().Execute(uiapp);
            }
            finally
            {
                GlobalVars.Reset();
                ViewRangeSettings.Reset();
            }
        }

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;

            Assert.Throws<System.UnauthorizedAccessException>(() =>
                new ViewRangeControl.Commands.ViewRangeCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
            Assert.Null(ViewRangeSettings.ExternalEvent);
            Assert.Null(GlobalVars.Doc);
        }

        [Fact]
        public void TheEvent_SetsTheFourPlanesOfEveryPlan_InOneTransaction()
        {
            var doc = new Document();
            var ground = Level.Create(doc, 0);
            var first = Level.Create(doc, 10);
            var plans = new List<ViewPlan> { ViewPlan.Create(doc, ElementId.InvalidElementId, ground.Id), ViewPlan.Create(doc, ElementId.InvalidElementId, first.Id) };

            Apply(doc, plans,
                Plane(PlanViewPlane.TopClipPlane, PlanViewRange.LevelAbove, 2),
                Plane(PlanViewPlane.BottomClipPlane, first.Id, 0.5),
                Plane(PlanViewPlane.CutPlane, first.Id, 4),
                Plane(PlanViewPlane.ViewDepthPlane, PlanViewRange.Unlimited));

            foreach (var plan in plans)
            {
                PlanViewRange range = plan.GetViewRange();
                Assert.Equal(PlanViewRange.LevelAbove, range.GetLevelId(PlanViewPlane.TopClipPlane));
                Assert.Equal(2, range.GetOffset(PlanViewPlane.TopClipPlane));
                Assert.Equal(first.Id, range.GetLevelId(PlanViewPlane.BottomClipPlane));
                Assert.Equal(0.5, range.GetOffset(PlanViewPlane.BottomClipPlane));
                Assert.Equal(4, range.GetOffset(PlanViewPlane.CutPlane));
                Assert.Equal(PlanViewRange.Unlimited, range.GetLevelId(PlanViewPlane.ViewDepthPlane));
            }
            Assert.True(doc.IsModified);
        }

        [Fact]
        public void AnAssociatedLevel_IsEachPlansOwn_AndAnOffsetNotSetIsKept()
        {
            var doc = new Document();
            var ground = Level.Create(doc, 0);
            var first = Level.Create(doc, 10);
            var plans = new List<ViewPlan> { ViewPlan.Create(doc, ElementId.InvalidElementId, ground.Id), ViewPlan.Create(doc, ElementId.InvalidElementId, first.Id) };
            foreach (var plan in plans)
            {
                PlanViewRange range = plan.GetViewRange();
                range.SetOffset(PlanViewPlane.CutPlane, 1.2);
                plan.SetViewRange(range);
            }
            var associated = new List<ElementId> { plans[0].GenLevel.Id, plans[1].GenLevel.Id };
            var cut = Plane(PlanViewPlane.CutPlane, null, associated: true);
            cut.AssociatedLevels = associated;

            Apply(doc, plans,
                Plane(PlanViewPlane.TopClipPlane, first.Id, 3),
                Plane(PlanViewPlane.BottomClipPlane, ground.Id, 0),
                cut,
                Plane(PlanViewPlane.ViewDepthPlane, ground.Id, 0));

            Assert.Equal(ground.Id, plans[0].GetViewRange().GetLevelId(PlanViewPlane.CutPlane));
            Assert.Equal(first.Id, plans[1].GetViewRange().GetLevelId(PlanViewPlane.CutPlane));
            Assert.Equal(1.2, plans[1].GetViewRange().GetOffset(PlanViewPlane.CutPlane));
        }

        [Fact]
        public void Texts_ComeFromTheLanguageFileOfAnEnvironmentFolderAbove_ElseAreEmpty()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(MLService).Assembly.Location), "Environment");
            Directory.CreateDirectory(Path.Combine(folder, "Lang"));
            File.WriteAllText(Path.Combine(folder, "Lang", "ViewRangeControl.json"), "{ \"btnApply\": \"Apply now\" }");
            try
            {
                MLService.Init();
                Assert.Equal("Apply now", MLService.Translate("btnApply"));
            }
            finally
            {
                Directory.Delete(folder, true);
                MLService.ML = null;
            }

            MLService.Init();
            Assert.Equal(string.Empty, MLService.Translate("btnApply"));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.Common;
using ML.Entities.CrossLine;
using ML.Entities.IsogypsumNotes;
using ML.Entities.Selection;
using ML.IoC;
using ML.Services.Implementation;
using Xunit;
using static EnvLoader.Tests.MLTests;

namespace EnvLoader.Tests
{
    [Collection("Isogypsum tools")] // the tools' container, option bar state and schemas are one per process
    public class ML2Tests
    {
        [Fact]
        public void CheckElevation_ACancelledPickEndsTheCheck_AddingNoNote()
        {
            var (doc, _) = Plan();
            Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));

            IoCContainer.ApplicationFacade.CheckElevations(new UIDocument(doc));

            Assert.Empty(doc.Elements.OfType<TextNote>());
            Assert.False(doc.IsModifiable);
        }

        [Fact]
        public void CreateIsogypsumsCrossLineCommand_TheDrawnCutLineLeavesANoteOfItsElevationOnEachContourItCrosses()
        {
            var (doc, view) = Plan();
            var low = Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3));
            var high = Contour(doc, new XYZ(0, 4, 5), new XYZ(10, 4, 5));
            var uiApplication = new UIDocument(doc).Application;

            IoCContainer.ApplicationFacade.CreateIsogypsumsCrossLine(uiApplication);

            var launcher = UpdaterRegistry.GetRegisteredUpdaters().OfType<RevitIsogypsumsCrossLineLauncher>().Single();
            try
            {
                var cutLine = doc.AddElement(new ReferencePlane { BubbleEnd = new XYZ(5, -2, 0), FreeEnd = new XYZ(5, 6, 0), Category = new Category(BuiltInCategory.OST_CLines) });
                InTransaction(doc, () => launcher.Execute(new UpdaterData(doc, new[] { cutLine.Id }, null, null)));

                var notes = doc.Elements.OfType<TextNote>().OrderBy(n => n.Coord.Z).ToList();
                Assert.Equal(new[] { (5.0, 0.0, 3.0), (5.0, 4.0, 5.0) }, notes.Select(n => (n.Coord.X, n.Coord.Y, n.Coord.Z)));
                Assert.Equal(new[] { 3.0, 5.0 }, notes.Select(RevitIsogypsumElevationTextNoteStorage.GetElevation));
                var storage = new RevitIsogypsumElevationTextNoteStorage();
                Assert.Equal(new[] { low, high }.Select(storage.GetIsogypsumIdentity), notes.Select(storage.GetTextNoteIsogypsumIdentity));
                Assert.Null(doc.GetElement(cutLine.Id));
                Assert.Equal(new[] { "ID_REFERENCEPLANE", "ID_WALL_SWEEPS" }, uiApplication.PostedCommands.Select(c => c.Name));
                Assert.All(notes, n => Assert.Equal(view.Id, n.OwnerViewId));
            }
            finally
            {
                UpdaterRegistry.UnregisterUpdater(launcher.GetUpdaterId());
            }
        }

        [Fact]
        public void UnderlyingFilter_OnAPlanUpToTheLevelAbove_KeepsTheCrossingsNoFloorCovers()
        {
            var doc = new Document();
            var level = doc.AddElement(new Level { Elevation = 0 });
            doc.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional });
            List<CrossLineIntersection> kept = null;
            InTransaction(doc, () =>
            {
                var plan = ViewPlan.Create(doc, ElementId.InvalidElementId, level.Id);
                var range = plan.GetViewRange();
                range.SetLevelId(PlanViewPlane.TopClipPlane, PlanViewRange.LevelAbove);
                plan.SetViewRange(range);
                doc.ActiveView = plan;
                var crossing = new CrossLineIntersection(Contour(doc, new XYZ(0, 0, 3), new XYZ(10, 0, 3)), 3, 0.5, new XYZ(5, 0, 3));
                kept = SubMethods.RemoveUnderLyingIntersections(new List<CrossLineIntersection> { crossing }, plan);
            });

            Assert.Single(kept);
        }

        [Fact]
        public void CrossingCollector_FindsTheLevelContoursTheLineCrosses_LowestFirst()
        {
            var (doc, view) = Plan();
            var high = Contour(doc, new XYZ(0, 0, 8), new XYZ(10, 0, 8));
            var low = Contour(doc, new XYZ(0, 4, 2), new XYZ(10, 4, 2));
            Contour(doc, new XYZ(0, 8, 1), new XYZ(3, 8, 1));
            var sloped = doc.Create.NewModelCurve(Line.CreateBound(new XYZ(0, 6, 0), new XYZ(10, 6, 10)),
                SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(new XYZ(-1, 0, 1).Normalize(), XYZ.Zero)));

            var crossings = new RevitCrossLineIntersectionCollector(new RevitSelectionFiltersFactory()).FindIsogypsums(view, new XYZ(5, -1, 0), new XYZ(5, 9, 0));

            Assert.Equal(new[] { low, high }, crossings.Select(c => c.Isogypsum));
            Assert.Equal(new[] { (5.0, 4.0, 2.0), (5.0, 0.0, 8.0) }, crossings.Select(c => (c.Point.X, c.Point.Y, c.Point.Z)));
            Assert.Equal(new[] { 2.0, 8.0 }, crossings.Select(c => c.Elevation));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps;
using RevitFloorHoleCaps.Entities.CurveLoopMatcherNS;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using Xunit;

namespace EnvLoader.Tests
{
    // The jobs on top of the topography tool (floor hole caps, match slope) and 161's test commands whose earlier halves are 119's.
    public class TopoOthersTests
    {
        private static Result Run(IExternalCommand command, Document doc)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        // The application the manifest starts builds the caps' container and, through its facade, defines the invalid-floor
        // warning (with its delete resolution) while the host starts.
        [Fact]
        public void FloorHoleCapsApp_Start_DefinesTheInvalidFloorWarning()
        {
            Assert.Equal(Result.Succeeded, new ExternalApp().OnStartup(new UIControlledApplication()));

            var warning = new FailureDefinitionRegistry().FindFailureDefinition(new FailureDefinitionId(new Guid("33725c6d-2bb9-4bdd-a233-58af5c95ded5")));
            Assert.NotNull(warning);
            Assert.Equal(FailureSeverity.Warning, warning.Severity);
        }

        // Match slope asks the licence before its first selection: without one the command ends at the refusal.
        [Fact]
        public void MatchSlopeCommand_EndsAtTheLicenceRefusal()
        {
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => Run(new MatchSlope.ExtCommand.MatchSlopeCommand(), new Document()));
        }

        // The borders test sets the outline tolerances and ends quietly when the pick of a topography surface is cancelled.
        [Fact]
        public void TopoBordersTest_CancelledPick_EndsWithoutDrawing()
        {
            var doc = new Document();

            Assert.Equal(Result.Succeeded, Run(new UltimateTopographyEditTool.TestCommandsNS.TopoBordersTest(), doc));
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements());
        }

        // The unit-test command runs the tool's test manager and reports success whatever the tests find.
        [Fact]
        public void ExtTestCommand_RunsTheTestManager_AndSucceeds()
        {
            Assert.Equal(Result.Succeeded, Run(new UltimateTopographyEditTool.Tests.ExtTestCommandNS.ExtTestCommand(), new Document()));
        }

        // The toposolid test works inside one transaction group that it rolls back: the document keeps nothing.
        [Fact]
        public void ToposolidElementTestCommand_RollsEverythingBack()
        {
            var doc = new Document();
            doc.AddElement(new ToposolidType(1, false));
            Level.Create(doc, 0);

            Assert.Equal(Result.Cancelled, Run(new UltimateTopographyEditTool.TestCommandsNS.ToposolidElementTestCommand(), doc));
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).ToElements());
        }

        // The caps' settings come back as saved, the side offset through its own store; a document without them gives the defaults.
        [Fact]
        public void CapsSettings_ComeBackAsSaved_OrAsTheDefaults()
        {
            var doc = new Document();
            var store = new ExtensibleStorageSettingsStore(new RevitFloorHoleCaps.RevitVersionReader(), new DefaultSideOffsetSettingsFactory());

            var defaults = store.GetSettings(doc);
            Assert.Equal(ElementId.InvalidElementId, defaults.FloorTypeId);
            Assert.True(defaults.IncludeInteriorPoints);
            Assert.Equal(0, defaults.SideOffset);

            store.Save(doc, new FloorHoleCapsSettings(new ElementId(7), 2.5, false, new ElementId(9), 1.25, 0.5));

            var saved = store.GetSettings(doc);
            Assert.Equal(new ElementId(7), saved.FloorTypeId);
            Assert.Equal(2.5, saved.RelatedElevation);
            Assert.False(saved.IncludeInteriorPoints);
            Assert.Equal(new ElementId(9), saved.SelectedLevelId);
            Assert.Equal(1.25, saved.OffsetFromLevel);
            Assert.Equal(0.5, saved.SideOffset);
        }

        // A loop matched to points runs through them: each line's ends move to the nearest of the points.
        [Fact]
        public void CurveLoopMatcher_MovesLineEndsToTheNearestPoints()
        {
            var p = new[] { new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            var points = new List<XYZ> { new XYZ(0.1, 0, 1), new XYZ(10, 0.1, 1), new XYZ(9.9, 10, 1), new XYZ(0, 9.9, 1) };

            var matched = new CurveLoopMatcher().Match(loop, points).ToList();

            Assert.Equal(4, matched.Count);
            Assert.True(matched[0].GetEndPoint(0).IsAlmostEqualTo(points[0]));
            Assert.True(matched[2].GetEndPoint(1).IsAlmostEqualTo(points[3]));
        }
    }
}

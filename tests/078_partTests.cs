using Autodesk.Revit.DB;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    // 078: the phase helpers read the phase and the phase filter the active view holds.
    public class PhasesTests
    {
        [Fact]
        public void TopographyThatTheViewsPhaseFilterHides_IsReported()
        {
            var doc = new Document();
            var existing = doc.AddElement(new Phase { Name = "Existing" });
            var newConstruction = doc.AddElement(new Phase { Name = "New Construction" });
            var showNew = doc.AddElement(new PhaseFilter { Name = "Show New" });
            showNew.SetPhaseStatusPresentation(ElementOnPhaseStatus.Existing, PhaseStatusPresentation.DontShow);
            var view = doc.AddElement(new View3D());
            view.AddParameter(new Parameter(new InternalDefinition("Phase", BuiltInParameter.VIEW_PHASE), StorageType.ElementId)).Set(newConstruction.Id);
            view.AddParameter(new Parameter(new InternalDefinition("Phase Filter", BuiltInParameter.VIEW_PHASE_FILTER), StorageType.ElementId)).Set(showNew.Id);
            doc.ActiveView = view;
            var old = Terrain(doc);
            old.CreatedPhaseId = existing.Id;
            Terrain(doc).CreatedPhaseId = newConstruction.Id;

            Assert.Equal(new[] { old.Id }, clPhases.GetAllTopographyHideIdInPhases(doc));
        }
    }
}

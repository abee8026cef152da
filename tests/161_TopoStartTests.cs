using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace EnvLoader.Tests
{
    // 161's applications that the manifest starts, and its main commands.
    public class TopoStartTests
    {
        private static Result Run(IExternalCommand command, Document doc)
        {
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var message = string.Empty;
            return command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
        }

        private static bool IsLineMeasure(IUpdater updater) => updater.GetType().DeclaringType?.Name == "LineMeasureAddingUpdater";

        // The tool's start registers its line-measure updater, then ends at the next updater's id, a hidden string that is not shipped.
        [Fact]
        public void App_Start_RegistersTheLineMeasureUpdater_ThenEndsAtAHiddenStringGuid()
        {
            try
            {
                Assert.Throws<FormatException>(() => new UltimateTopographyEditTool.ExternalApp.App().OnStartup(new UIControlledApplication()));

                Assert.Contains(UpdaterRegistry.GetRegisteredUpdaters(), IsLineMeasure);
            }
            finally
            {
                foreach (var updater in UpdaterRegistry.GetRegisteredUpdaters().Where(IsLineMeasure).ToList())
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        // The public aligner's start defines its invalid-elevations failure, with the delete resolution.
        [Fact]
        public void PublicAlignerApp_Start_DefinesTheInvalidElevationsFailure()
        {
            Assert.Equal(Result.Succeeded, new UltimateTopographyEditTool.ExternalApp.PublicAlignerApp().OnStartup(new UIControlledApplication()));

            var failure = new FailureDefinitionRegistry().FindFailureDefinition(new FailureDefinitionId(new Guid("66250EA2-C1DF-4323-A9E6-EFC8BADA00E7")));
            Assert.NotNull(failure);
            Assert.Equal(FailureSeverity.Error, failure.Severity);
        }

        // The tool's command asks the licence before the tool starts: without one it ends at the refusal.
        [Fact]
        public void UltimateTopographyEditToolCommand_EndsAtTheLicenceRefusal()
        {
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => Run(new UltimateTopographyEditTool.ExternalCommands.UltimateTopographyEditToolCommand(), new Document()));
        }

        // The match-reference-surface command asks the licence first too.
        [Fact]
        public void MatchReferenceSurfaceCommand_EndsAtTheLicenceRefusal()
        {
            Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() => Run(new UltimateTopographyEditTool.ExternalCommands.MatchReferenceSurfaceCommand(), new Document()));
        }
    }
}

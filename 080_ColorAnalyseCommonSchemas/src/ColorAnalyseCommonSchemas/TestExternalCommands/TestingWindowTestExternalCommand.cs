/*
 * A Revit command that runs three container services in order against the active document. It
 * calls Collect, then LoadEnvRanges, then OpenMaterialLibrary with AnalysType.Slope and the flag
 * set to true.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.TestExternalCommands {
    [Transaction(TransactionMode.Manual)]
    public class TestingWindowTestExternalCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            var lang = EnvironmentTextBox.EnvTextBox.AdditionalActionsProperty;

            // All three services are container-controlled. The objects used here are therefore the
            // same ones other callers resolve later, along with whatever state these calls leave
            // behind.
            var someHandler = IoCContainer.ResolveMain<IElementCollector>();
            someHandler.Collect(commandData.Application.ActiveUIDocument.Document);

            var someHandler2 = IoCContainer.ResolveMain<IEnvRangeRepository>();
            someHandler2.LoadEnvRanges(commandData.Application.ActiveUIDocument.Document);

            var lMaterialLibraryNavigator = IoCContainer.ResolveMain<IAnalysisRunner>();
            lMaterialLibraryNavigator.OpenMaterialLibrary(commandData.Application, AnalysType.Slope, true);

            return Result.Succeeded;
        }
    }
}

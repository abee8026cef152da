/*
 * Test command that loads topography data and range schemas for the active document, then launches
 * a slope analysis with its window shown.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.TestExternalCommands
{
    [Transaction(TransactionMode.Manual)]
    public class TestingWindowTestExternalCommand: IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var instance = EnvironmentTextBox.EnvTextBox.AdditionalActionsProperty;
            // Load and Prepare run before Launch. ITopoExporter and IRangeService are container
            // singletons, so the state they take from this document stays in the same instances
            // that any later ResolveMain returns.
            ITopoExporter topoExporter = IoCContainer.ResolveMain<ITopoExporter>();
            topoExporter.Load(commandData.Application.ActiveUIDocument.Document);
            IRangeService rangeService = IoCContainer.ResolveMain<IRangeService>();
            rangeService.Prepare(commandData.Application.ActiveUIDocument.Document);
            IAnalysisLauncher analysisLauncher = IoCContainer.ResolveMain<IAnalysisLauncher>();
            analysisLauncher.Launch(commandData.Application, AnalysType.Slope, true);

            return Result.Succeeded;
        }
    }
}

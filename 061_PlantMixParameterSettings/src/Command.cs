using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantMixParameterSettings.MainBL;

namespace PlantMixParameterSettings
{
    /// <summary>
    /// The tool's command: after the licence check it starts the facade, which queues the main
    /// mode for the external event handler (the settings window then opens in the host's context).
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            // The checker receives this assembly's file path.
            CheckMulti.clCheck clCheck = new CheckMulti.clCheck(uiApp, System.Reflection.Assembly.GetExecutingAssembly().Location);
            ApplicationFacade.Start(uiApp);
            return Result.Succeeded;
        }
    }
}

/*
 * External command run in manual transaction mode, so the code it calls opens its own
 * transactions. It first shows the license manager menu for this assembly's path, then starts the
 * facade with the UI application.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FloorToToposolidConverter.IoC;
using LicenseManager;

namespace FloorToToposolidConverter.ExternalCommandsNS
{
    [Transaction(TransactionMode.Manual)]
    public class MainExternalCommand : IExternalCommand
    {
        public MainExternalCommand()
        {
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
            IoCContainer.ApplicationFacade.Start(commandData.Application);
            return Result.Succeeded;
        }
    }
}

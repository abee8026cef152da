/*
 * A Revit command running in manual transaction mode. It passes the Revit application and this
 * assembly's file path to the license manager's Menu call, then starts the main application
 * facade. It returns Succeeded whenever those calls do not throw.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalCommands
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UltimateTopographyEditToolCommand : IExternalCommand
    {
        public Result Execute( ExternalCommandData commandData,
                            ref string message, ElementSet elements )
        {
            string addinFile = Assembly.GetExecutingAssembly().Location;
            EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, addinFile);

            IoCContainer.ApplicationFacade.Start(commandData.Application);
            return Result.Succeeded;
        }
    }
}

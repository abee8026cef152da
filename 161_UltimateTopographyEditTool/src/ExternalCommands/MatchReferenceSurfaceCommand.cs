/*
 * A Revit command running in manual transaction mode. It passes the Revit application and this
 * assembly's file path to the license manager's Menu call, then starts the match reference surface
 * facade. It returns Succeeded whenever those calls do not throw.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using System.Reflection;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalCommands
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class MatchReferenceSurfaceCommand : IExternalCommand
    {
        public Result Execute( ExternalCommandData commandData,
                            ref string message, ElementSet elements )
        {
            string addinFile = Assembly.GetExecutingAssembly().Location;
            EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, addinFile);
            IoCContainer.MatchReferenceSurfaceFacade.Start(commandData.Application);
            return Result.Succeeded;
        }
    }
}

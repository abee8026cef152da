/*
 * Revit command in manual transaction mode that calls the license manager's menu with this
 * assembly's file path before starting the main application facade, and always returns success to
 * Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using LicenseManager.Realization;
using System.Reflection;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalCommands;

[Transaction(TransactionMode.Manual)]
public class UltimateTopographyEditToolCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
        IoCContainer.ApplicationFacade.Start(commandData.Application);
        return Result.Succeeded;
    }

}

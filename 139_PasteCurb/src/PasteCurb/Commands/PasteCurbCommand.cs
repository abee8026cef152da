/*
 * Revit external command, run in manual transaction mode. It first calls the license manager's
 * Menu for this assembly and then starts a paste-curb run through the container's application
 * facade. Any exception is shown in a dialog with its stack trace; Cancel is then called on the
 * license manager and Cancelled is returned. Otherwise the command returns Succeeded.
 */
using System;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using PasteCurb.IoC;

namespace PasteCurb.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class PasteCurbCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message,
                              ElementSet elements)
        {
            try
            {
                // If this call throws, the facade is never reached, but the catch block still
                // calls Cancel.
                EnvLicenseManagerProvider
                    .GetInstance()
                    .Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);

                IoCContainer.ApplicationFacade.PasteCurb(commandData.Application);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Exception", ex.Message + "\r\nStack trace: " + ex.StackTrace);
                EnvLicenseManagerProvider
                    .GetInstance()
                    .Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

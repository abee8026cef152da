/*
 * External command that registers the run with the license manager, then hands the Revit
 * application to the application facade's PasteCurb.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.IoC;
using System;
using System.Reflection;
using LicenseManager;

namespace PasteCurb.Commands
{
    /// <summary>
    /// In Manual mode Revit opens no transaction for the command, so any model change must start
    /// its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class PasteCurbCommand : IExternalCommand
    {
        /// <inheritdoc />
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);

                IoCContainer.ApplicationFacade.PasteCurb(commandData.Application);
            }
            catch (Exception e)
            {
                // On any exception the message and stack trace are shown, the license manager's
                // Cancel is called with the same assembly path, and Revit receives Cancelled.
                TaskDialog.Show("PasteCurb_2026", e.Message + " " + e.StackTrace);
                EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }
    }
}

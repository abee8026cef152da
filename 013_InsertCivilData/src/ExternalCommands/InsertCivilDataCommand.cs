/*
 * Runs as a Revit command: it constructs a clCheck with the application and this assembly's path,
 * then has the IoC container's application facade insert civil data, showing any exception in a
 * dialog.
 */
using System.Reflection;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using CheckMulti;

using S = MultiLanguageResources.Resources;

namespace InsertCivilData.ExternalCommands
{
    /// <summary>
    /// Manual mode means Revit opens no transaction, so the called code must start its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class InsertCivilDataCommand : IExternalCommand
    {
        public InsertCivilDataCommand() { }

        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            try
            {
                IoC.IoCContainer.ApplicationFacade.InsertCivilData(commandData.Application);
            }

            catch (System.Exception ex)
            {
                TaskDialog td = new TaskDialog(S.Error)
                {
                    MainInstruction = ex.Message,
                    MainContent = ex.StackTrace
                };

               td.Show();
            }

            // Succeeded is returned even after a caught error, so Revit reports no failure of its
            // own.
            return Result.Succeeded;
        }
    }
}

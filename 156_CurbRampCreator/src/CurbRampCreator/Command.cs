/*
 * Manual-transaction Revit command that builds a clCheck from the UI application and this
 * assembly's path, then hands the UI application to ApplicationFacade.Start and always returns
 * Succeeded.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;

namespace CurbRampCreator
{
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand
    {
        #region IExternalCommand Members

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var check = new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
            var uiapp = commandData.Application;
            ApplicationFacade.Start(uiapp);
            return Result.Succeeded;
        }

        #endregion
    }
}

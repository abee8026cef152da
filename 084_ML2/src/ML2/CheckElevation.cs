/*
 * An external command, run in manual transaction mode, that passes the active UI document to the
 * application facade's elevation check. It always reports success.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.IoC;

namespace ML2
{
    [Transaction(TransactionMode.Manual)]
    public class CheckElevation : IExternalCommand
    {
#pragma warning disable CS0108
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument document = uiapp.ActiveUIDocument;


            // The returned object is never read; only its construction runs, with the application
            // and this assembly's file path.
            var check = new CheckMulti.clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            IoCContainer.ApplicationFacade.CheckElevations(document);
            return Result.Succeeded;
        }
    }
}

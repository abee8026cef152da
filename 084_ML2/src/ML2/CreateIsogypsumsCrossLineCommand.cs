/*
 * An external command that passes the Revit application to the facade to create isogypsum cross
 * lines, always reporting success. The command is offered only while a plan view is active.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.IoC;

namespace ML2
{
    [Transaction(TransactionMode.Manual)]
    public class CreateIsogypsumsCrossLineCommand : IExternalCommand, IExternalCommandAvailability
    {
        #pragma warning disable CS0108
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            var check = new CheckMulti.clCheck(commandData.Application, 
                System.Reflection.Assembly.GetExecutingAssembly().Location);

            IoCContainer.ApplicationFacade.CreateIsogypsumsCrossLine(uiapp);
            return Result.Succeeded;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            var uidoc = applicationData.ActiveUIDocument;
            var view = uidoc?.ActiveGraphicalView;
            // With no open document, uidoc and view are null, so the command is unavailable; any
            // non-plan view also disables it.
            var result = view is ViewPlan;
            return result;
        }
    }
}

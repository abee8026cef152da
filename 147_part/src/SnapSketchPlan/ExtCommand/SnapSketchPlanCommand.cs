using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SnapSketchPlan.IoC;
using SnapSketchPlan.Services;

namespace SnapSketchPlan.ExtCommand
{
    /// <summary>
    /// The snap tool's command: the controller that the tool's application started snaps the
    /// active view's sketch plane (it takes the licence itself, once a point is picked).
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SnapSketchPlanCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            IoCContainer.ResolveMain<IRevitApplicationFacade>().SnapSketchPlan(commandData.Application);
            return Result.Succeeded;
        }
    }
}

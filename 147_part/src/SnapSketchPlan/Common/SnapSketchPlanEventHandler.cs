using Autodesk.Revit.UI;
using SnapSketchPlan.IoC;
using SnapSketchPlan.Services;

namespace SnapSketchPlan.Common
{
    /// <summary>
    /// Runs the snap again in the API context after an elevation was typed in the panel; the snap
    /// takes the saved elevation instead of a pick.
    /// </summary>
    internal sealed class SnapSketchPlanEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication uiapp)
        {
            IoCContainer.ResolveMain<IRevitApplicationFacade>().SnapSketchPlan(uiapp);
        }

        public string GetName()
        {
            return nameof(SnapSketchPlanEventHandler);
        }
    }
}

using Autodesk.Revit.UI;
using SnapSketchPlan.IoC;
using SnapSketchPlan.Services;

namespace SnapSketchPlan.ExtApp
{
    /// <summary>
    /// The snap-sketch-plane tool's application, which the loader starts: it starts the tool's
    /// controller (SnapWorkPlaneController of 147_part, made with its collaborators by the tool's
    /// container), which registers the family-insert updater; shutdown unregisters it.
    /// </summary>
    public class ExternalApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ResolveMain<IRevitApplicationFacade>().Start(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            IoCContainer.ResolveMain<IRevitApplicationFacade>().Finish();
            return Result.Succeeded;
        }
    }
}

using Autodesk.Revit.UI;

namespace SnapSketchPlan.ExtApp
{
    /// <summary>
    /// The snap-sketch-plane tool's application, which the loader starts. It starts and shuts down and
    /// registers nothing: the controller it would start (SnapWorkPlaneController of 147_part, with its
    /// family-insert updater) needs the SnapSketchPlan entities, which no part holds.
    /// </summary>
    public class ExternalApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}

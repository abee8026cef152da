using Autodesk.Revit.UI;

namespace PlantingAreaSchedule.ExternalAppNS
{
    /// <summary>
    /// The planting area schedule's application, which the loader starts. Nothing in 199_Entities shows
    /// more than an application that starts and shuts down: it registers nothing.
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

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;

namespace PointCloudAnalyzer.DB
{
    /// <summary>
    /// Startup and shutdown do nothing here; the command registers its own sync handlers when run.
    /// </summary>
    public class TopographyFromPointCloudApp : IExternalApplication
    {
        // onStartup is executed when the Revit is starting - no Revit document at this time
        public Result OnStartup( UIControlledApplication uiapp )
        {
            return Result.Succeeded;
        }

        // onShutdown is executed when the Revit application is closing - still no Revit document available
        public Result OnShutdown( UIControlledApplication uiapp )
        {
            return Result.Succeeded;
        }

    }
}

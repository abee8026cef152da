using Autodesk.Revit.UI;

namespace RevitSectionPropertyLines
{
    /// <summary>
    /// The section property lines tool's application, which the loader starts when its setting is on.
    /// It starts and shuts down and registers nothing: the facade it would start (ApplicationFacade2 of
    /// 122_RevitSectionPropertyLines, with its sketch updater) needs that part's services, IoC and
    /// updater manager, which no part holds.
    /// </summary>
    public class RevitApplication : IExternalApplication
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

/*
 * The shutdown part of the Revit application does no cleanup and always reports success.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CurveDrawerNS.ExternalAppNS
{
    public partial class ExternalApp : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}

using Autodesk.Revit.UI;

namespace CurveDrawerNS.ExternalAppNS
{
    /// <summary>
    /// Entry point the host loads; shutdown needs no cleanup here and always reports success.
    /// </summary>
    public class ExternalApp : IExternalApplication
    {
        public ExternalApp()
        {
        }
        

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}

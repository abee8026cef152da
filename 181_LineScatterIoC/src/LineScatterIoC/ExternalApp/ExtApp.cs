/*
 * A Revit external application whose startup calls ResourceStrings.th and LabelProvider.agv and
 * then reports success; shutdown only returns success.
 */
using Autodesk.Revit.UI;

namespace LineScatterIoC.ExternalApp {
    public class ExtApp : IExternalApplication {
        public ExtApp() { }
        
        public Result OnStartup(UIControlledApplication application) {
            ResourceStrings.th();
            new LabelProvider().agv();
            return Result.Succeeded;
        }
        
        public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
    }
}

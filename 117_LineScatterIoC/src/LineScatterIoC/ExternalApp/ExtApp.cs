/*
 * Revit external application whose startup calls Localizer.LoadTranslator, then registers failure
 * definitions through a new FailureReporter and reports success. Shutdown only reports success.
 */
using Autodesk.Revit.UI;
using LineScatterIoC.Properties;

namespace LineScatterIoC.ExternalApp
{
    public class ExtApp : IExternalApplication
    {
        public ExtApp()
        {
        }

        public Result OnStartup(UIControlledApplication application)
        {
            Localizer.LoadTranslator();
            new FailureReporter().RegisterFailureDefinitions();

            Result result = Result.Succeeded;
            return result;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }



    }

}

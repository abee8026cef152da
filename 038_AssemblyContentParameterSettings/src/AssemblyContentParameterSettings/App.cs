/*
 * A Revit external application whose only work is at shutdown: it detaches TagEditorBL's
 * family-loaded and document-closing handlers, then resets ApplicationSettings. Startup just
 * reports success.
 */
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings.Handlers;
using AssemblyContentParameterSettings.MainBL;

namespace AssemblyContentParameterSettings
{
    public class App : IExternalApplication
    {
        public App() { }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Removing a handler that is not attached does nothing, so these two lines need no
            // matching subscription in this class.
            application.ControlledApplication.FamilyLoadedIntoDocument -= TagEditorBL.App_FamilyLoadedIntoDocument;
            application.ControlledApplication.DocumentClosing -= TagEditorBL.App_DocumentClosing;
            ApplicationSettings.ResetAllSettings();
            Result _result = Result.Succeeded;
            return _result;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            Result _result = Result.Succeeded;
            return _result;
        }
    }
}

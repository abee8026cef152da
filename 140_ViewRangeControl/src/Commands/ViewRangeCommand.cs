/*
 * Runs the Revit command that opens the view range tool. It checks the add-in, loads translations,
 * stores the command data in GlobalVars, and creates an ExternalEvent for the tool's handler. It
 * then disables Revit's main window and constructs WindowViewsUI. GlobalVars.Set must run before
 * GetWindowRoot, because GetWindowRoot reads GlobalVars.UIapp.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using ViewRangeControl.Common;
using ViewRangeControl.Entities;
using ViewRangeControl.Handlers;
using ViewRangeControl.Interface;

namespace ViewRangeControl.Commands {
    [Transaction(TransactionMode.Manual)]
    public class ViewRangeCommand : IExternalCommand {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
            var check = new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            UIApplication uiApplication = commandData.Application;
            UIDocument uiDocument = uiApplication.ActiveUIDocument;
            Document doc = uiDocument.Document;
            // With no open document there is nothing to adjust, so the command cancels before any
            // shared state is set.
            if (doc == null)
                return Result.Cancelled;

            MLService.Init();
            GlobalVars.Set(commandData);
            // Revit API calls made from a modeless window must be raised through an ExternalEvent,
            // so its handler runs in a valid API context.
            ViewRangeSettings.ExternalEvent = ExternalEvent.Create(new ViewRangeExternalHandler());
            ViewRangeSettings.WindowRoot = GetWindowRoot();
            // Disables the main Revit window so the user cannot edit while the view window is
            // open; this is skipped if the root window could not be found.
            if (ViewRangeSettings.WindowRoot != null)
                ViewRangeSettings.WindowRoot.IsEnabled = false;
            var wPlan = new WindowViewsUI();
            return Result.Succeeded;
        }

        private static Window GetWindowRoot() {
            Visual visual = null;
            try {
                // FromHwnd yields null for a handle that no WPF source wraps, and any exception is
                // swallowed, so the method returns null instead of failing.
                var hwndSource = HwndSource.FromHwnd(GlobalVars.UIapp.MainWindowHandle);
                visual = hwndSource?.RootVisual;
            } catch { }
            // The "as" cast gives null when the root visual is not a Window.
            return visual as Window;
        }
    }
}

/*
 * Connects the add-in to Revit. At startup it subscribes the dialog and central-sync handlers and
 * registers three updaters, and at shutdown it removes the same ones. The command builds a
 * CheckMulti.clCheck from the add-in assembly path, records the Revit version and starts the tool
 * through ApplicationFacade.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using PlantingFamilyManager.Handlers;

namespace PlantingFamilyManager
{
    public class App : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication a)
        {
            // Unsubscribing the same static handlers removes exactly what OnStartup added.
            a.DialogBoxShowing -= DialogIdlingHook.OnDialogBoxShowing;
            a.ControlledApplication.DocumentSynchronizedWithCentral -= CentralSyncState.OnDocumentSynchronized;
            a.ControlledApplication.DocumentSynchronizingWithCentral -= CentralSyncState.OnDocumentSynchronizing;

            SoftscapeUpdater2.Unregister();
            FamilySymbolUpdater.Unregister();
            SoftscapeArea.SketchUpdater.Unregister();
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication a)
        {
            a.DialogBoxShowing += DialogIdlingHook.OnDialogBoxShowing;
            a.ControlledApplication.DocumentSynchronizedWithCentral += CentralSyncState.OnDocumentSynchronized;
            a.ControlledApplication.DocumentSynchronizingWithCentral += CentralSyncState.OnDocumentSynchronizing;

            SoftscapeUpdater2.Register(a.ActiveAddInId);
            FamilySymbolUpdater.Register(a.ActiveAddInId);
            SoftscapeArea.SketchUpdater.Register(a.ActiveAddInId);
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// In manual mode Revit opens no transaction for the command, so any model change must start
    /// its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            // The object is constructed and discarded, so only its constructor's work takes
            // effect.
            new CheckMulti.clCheck(commandData.Application, typeof(App).Assembly.Location);
            var app = commandData.Application;
            ApplicationSettings.MajorRevitVersion = Common.CommonUtils.GetCurrentRevitVersion(app.Application);
            ApplicationFacade.Start(app);
            return Result.Succeeded;
        }
    }
}

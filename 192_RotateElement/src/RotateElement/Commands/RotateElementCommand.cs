/*
 * Entry point of the rotate command. It refuses to start while a run is already active, or when no
 * usable project document is open. It then builds the window, its view model and an external-event
 * handler, and queues that handler. Static state on the handler is reset first, so each run begins
 * at the close-tab step with no active picker.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RotateElement.UI.View;

namespace RotateElement.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class RotateElementCommand : IExternalCommand
    {
        //------------------------------------------------
        public static bool IsStarted = false;

        //------------------------------------------------
        Result IExternalCommand.Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (IsStarted)
                return Result.Failed;

            CheckMulti.clCheck check = new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

            IsStarted = true;

            // Get the application and database references
            UIApplication uiApp = commandData.Application;
            UIDocument activeUIDoc = uiApp.ActiveUIDocument;

            if (activeUIDoc == null || activeUIDoc.IsValidObject == false)
            {
                IsStarted = false;
                return Result.Failed;
            }

            Document doc = activeUIDoc.Document;

            if (doc.IsFamilyDocument)
            {
                IsStarted = false;
                return Result.Failed;
            }

            Localizer.LoadTranslator();
            RotateElementHandler.CurrentStep = RotationAction.CloseTab;
            RotateElementHandler.ActivePicker = null;

            try
            {
                RotateElementWindow view = new RotateElementWindow(uiApp);
                RotateElementViewModel viewModel = new RotateElementViewModel(doc, view);
                // Stored statically so other code can raise the handler again; ExternalEvent lets
                // the handler run later inside Revit's API context.
                RotateElementHandler.PendingEvent = ExternalEvent.Create(new RotateElementHandler(doc, viewModel));

                view.DataContext = viewModel;
                RotateElementHandler.PendingEvent?.Raise();
            }
            catch
            {
                IsStarted = false;
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Revit add-in whose startup runs failure-message and language-file setup, then subscribes a
 * view-activation handler that shutdown removes. The command passes the active application to
 * ApplicationFacade.Start. Any exception from Start becomes a localized error dialog and a Failed
 * result.
 */
namespace SetProjectBasePoint {
    public class App : Autodesk.Revit.UI.IExternalApplication {
        /// <summary>
        /// Both setup calls run before the handler is attached, so they finish before the first
        /// view activation reaches it.
        /// </summary>
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication a) {
            Handlers.FailureMessages.RegisterShowWrongElementsMessage();
            Handlers.ApplicationSettings.InitializeMultilangFilePath();
            a.ViewActivated += RvtEvents.EventHandlers.A_ViewActivated;
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication a) {
            // This removes the same static handler that OnStartup added, so each += has a matching
            // -=.
            a.ViewActivated -= RvtEvents.EventHandlers.A_ViewActivated;
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    /// <summary>
    /// In manual mode Revit opens no transaction for the command, so any model change must open its
    /// own.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class Command : Autodesk.Revit.UI.IExternalCommand {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements) {
            #region On Execute
            Autodesk.Revit.UI.UIApplication uiApp = commandData.Application;
            Autodesk.Revit.UI.UIDocument uiDoc = uiApp.ActiveUIDocument;
            CheckMulti.clCheck clCheck = new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            Autodesk.Revit.DB.Document rvtDoc = uiDoc.Document;
            Autodesk.Revit.UI.Result result;

            try {
                ApplicationFacade.Start(uiApp);
                result = Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (System.Exception ex) {
                // Each text is looked up by variable name, and ex.ToString() adds the exception
                // type, message and stack trace to the dialog.
                System.Windows.Forms.MessageBox.Show(MultiLang.MultiLangController.GetStringValueByVariableName("msg_RunTimeError") +
                    System.Environment.NewLine +
                    System.Environment.NewLine +
                    MultiLang.MultiLangController.GetStringValueByVariableName("msg_ReportBugs") +
                    ": quatator@gmail.com" +
                    System.Environment.NewLine +
                    ex.ToString(),
                    MultiLang.MultiLangController.GetStringValueByVariableName("err_Error"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                // The message parameter is left unchanged, so Revit gets only the Failed status.
                result = Autodesk.Revit.UI.Result.Failed;
            }

            return result;
            #endregion
        }
    }
}

/*
 * External command that opens the model-line settings form modally for the active document, placed
 * by WindowLocationProvider using the stored UIApplication.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace Environment
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once InconsistentNaming
    public class ComModelLine1 : IExternalCommand
    {
        private UIApplication _uiApp;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var result = default(Result);
            var document = commandData.Application.ActiveUIDocument.Document;
            // Must be set before ShowModelLineSettings runs, because that method reads it to
            // position the window.
            this._uiApp = commandData.Application;
            this.ShowModelLineSettings(commandData.Application.Application, document);
            return result;
        }

        public void ShowModelLineSettings(Autodesk.Revit.ApplicationServices.Application App, Document doc)
        {
            // Visual styles are enabled before the form is created so its controls pick them up.
            // ShowDialog blocks until the form closes, and only then does Execute return.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            new frmModelLineSettings(doc) { Location = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(this._uiApp) }.ShowDialog();
        }
    }
}

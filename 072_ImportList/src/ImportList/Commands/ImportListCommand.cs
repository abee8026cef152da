using ImportList.Commands;

namespace ImportList.Commands
{
    ///<summary>
    /// Command used to start import lists.
    ///</summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ImportListCommand : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        ///     Default constructor for externel command class ImportListCommand
        /// </summary>
        public ImportListCommand()
        {
        }

        /// <summary>
        /// Main method of external command.
        /// </summary>
        /// <param name="commandData">Incoming data from Revit API application.</param>
        /// <param name="message">Output string variable which indicates error message.</param>
        /// <param name="elements">Revit Element Set.</param>
        /// <returns>Public Autodesk.Revit.UI.Result interface which returns result of external command operation.</returns>
        public Autodesk.Revit.UI.Result Execute(
            Autodesk.Revit.UI.ExternalCommandData commandData,
            ref string message,
            Autodesk.Revit.DB.ElementSet elements)
        {
            // Runs before any check on the document, so it runs even when the command then fails.
            new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

            var uiDocument = commandData.Application.ActiveUIDocument;
            if (!uiDocument?.IsValidObject ?? true) return Autodesk.Revit.UI.Result.Failed;
            if (!uiDocument?.Document?.IsValidObject ?? true) return Autodesk.Revit.UI.Result.Failed;
            // Import needs a project document, so a family document, or no document at all, ends
            // the command as Failed.
            if (uiDocument?.Document?.IsFamilyDocument ?? true) return Autodesk.Revit.UI.Result.Failed;

            var starter = new ImportListStarter(uiDocument.Document);
            // If Init fails, no window is started.
            var isInitialized = starter.Init();
            if (!isInitialized) return Autodesk.Revit.UI.Result.Failed;
            starter.Start();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

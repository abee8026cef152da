using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using CheckMulti;
using Autodesk.Revit.DB.Events;
using System.Reflection;

namespace Terracing.Commands
{
    /// <summary>
    /// Manual mode lets the build code open its own transactions, one for each step.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class TerracingCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            // The result is not kept; this call runs only for its constructor.
            new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);

            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;

            if (doc == null)
                return Result.Failed;

            // Сокрытие предопераций при удалении
            // https://stackoverflow.com/a/34345238
            RevitContext.Initialize(commandData);
            // The suppressor is attached before input is collected and removed when the command
            // ends, so it only covers this command's work.
            var revitApp = RevitContext.RevitApplication;
            revitApp.FailuresProcessing += new System.EventHandler<FailuresProcessingEventArgs>(FailureWarningSuppressor.OnFailuresProcessing);

            try
            {
                LanguageResources.LoadTranslations();

                bool isRegistered = TerracingSession.TryCollectInput();
                if (!isRegistered)
                {
                    // When input collection fails, the context is reset and the suppressor
                    // handler is detached on exit.
                    RevitContext.Reset();
                    return Result.Failed;
                }

                // The object is not kept; its constructor does all the building.
                new TransactionRunner(TerracingSession.SelectedElements);
            }
            finally
            {
                revitApp.FailuresProcessing -= new System.EventHandler<FailuresProcessingEventArgs>(FailureWarningSuppressor.OnFailuresProcessing);
            }

            RevitContext.Reset();

            return Result.Succeeded;
        }

    }
}

using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;
using ModifyTopography.Handlers.FinishHandlers;
using ModifyTopography.Others;
using System.Linq;

namespace ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers
{
    /// <summary>
    /// Provides the ability to use Revit IExternalEventHandler (Handler) for the closing command
    /// </summary>
    internal class ClosingCommandHandler : IExternalEventHandler
    {
        /// <summary>
        /// IExternalEventHandler implementation
        /// </summary>
        public static ExternalEvent Instance;

        /// <summary>
        /// Returns the name for the handler
        /// </summary>
        public string GetName()
        {
            return "Closing Command External Handler";
        }

        /// <summary>
        /// Method to execute for the handler
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            bool isValid = DocumentChecker.Validator(uiapp);
            if (!isValid) return;

            // The list is read from the UI framework's undo stack; each tool action appears there
            // under the group name.
            var undoRedoListItems = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
            // LastIndexOf plus one is the number of undo steps needed to reach the tool's earliest
            // group. For example, with the name at indices 0 and 2 the result is 3. When the name
            // is absent the result is 0 and nothing is undone.
            int turnOffTransCount = undoRedoListItems.LastIndexOf("Modify Topography Command") + 1;
            if (turnOffTransCount > 0)
            {
                // Subscribes before the undo so the event raised by that undo is caught.
                GlobalSettings.Application.DocumentChanged += ClosingCommand_DocumentChanged;
                UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(true, turnOffTransCount);
            }
        }

        /// <summary>
        /// The handler for processing changes occurring in the Revit model
        /// </summary>
        public static void ClosingCommand_DocumentChanged(object sender, DocumentChangedEventArgs args)
        {
            // Only a transaction-group rollback or an undone transaction counts, which means the
            // multiple undo has reached a tool group.
            if (!args.Operation.Equals(UndoOperation.TransactionGroupRolledBack) &&
                !args.Operation.Equals(UndoOperation.TransactionUndone))
                return;
            var document = args.GetDocument();
            bool isValid = DocumentChecker.Validator(document);
            if (!isValid) return;
            var transactionNames = args.GetTransactionNames().ToList();
            // Unsubscribes on the first qualifying change so the finish handler is raised only
            // once.
            GlobalSettings.Application.DocumentChanged -= ClosingCommand_DocumentChanged;
            PluginSettings.ExternalEventRequest = FinishCommandHandler.Instance.Raise();
        }
    }
}

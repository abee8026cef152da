/*
 * External event handler that posts one stored FailureMessage into the active document inside a
 * short transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.MessagesManagerNS.MessagesEntities.LinkFileDeleteMessageNS
{
    internal class LinkFileDeleteMessageHandler : IExternalEventHandler
    {
        private FailureMessage _failureMessage;

        public LinkFileDeleteMessageHandler(FailureMessage failureMessage)
        {
            _failureMessage = failureMessage;
        }

        public void Execute(UIApplication app)
        {
            // A handler built with a null message does nothing when the event fires.
            if (_failureMessage == null)
            {
                return;
            }

            Document doc = app.ActiveUIDocument.Document;

            using (var t = new Transaction(doc))
            {
                FailureHandlingOptions failOptions = t.GetFailureHandlingOptions();
                // Turns off forced modal handling so the posted warning need not be shown in a
                // modal failure dialog.
                failOptions.SetForcedModalHandling(false);
                t.SetFailureHandlingOptions(failOptions);
                // PostFailure needs an open transaction, so the transaction is started before the
                // post and committed right after it.
                t.Start("Link file delete message");
                doc.PostFailure(_failureMessage);
                t.Commit();
            }
        }

        public string GetName()
        {
            return "LinkFileDeleteMessageHandler";
        }
    }
}

namespace TestTreeApp.Messages
{
    using System;
    using Autodesk.Revit.DB;

    /// <summary>
    /// The warning shown when a tree picked while a group is edited sits in another assembly: the user goes on without the assembly (the
    /// warning's transaction commits) or cancels (it rolls back). No element is made for it, so
    /// the id handed back is null.
    /// </summary>
    public static class CannotAddTreeInEditMode
    {
        public static Guid Guid { get; } = new Guid("6c9e2b47-1f8d-4a35-b0e2-93d4a5c7e821");

        /// <summary>
        /// Failure definitions are registered once, at application start.
        /// </summary>
        public static void Initialise()
        {
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Warning, Localizer.Translate("Cannot add tree in edit mode"));
        }

        public static bool Post(Document doc, out ElementId elementId)
        {
            elementId = null;
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("CannotAddTreeInEditMode");
                doc.PostFailure(new FailureMessage(new FailureDefinitionId(Guid)));
                return transaction.Commit() == TransactionStatus.Committed;
            }
        }
    }
}

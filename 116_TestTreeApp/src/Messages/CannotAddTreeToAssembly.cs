namespace TestTreeApp.Messages
{
    using System;
    using Autodesk.Revit.DB;

    /// <summary>
    /// The warning shown when a picked tree cannot go into the assembly (it is in another one): the user goes on without the assembly (the
    /// warning's transaction commits) or cancels (it rolls back). No element is made for it, so
    /// the id handed back is null.
    /// </summary>
    public static class CannotAddTreeToAssembly
    {
        public static Guid Guid { get; } = new Guid("0f3a1d6e-5b7c-4c2e-9a41-7d2b6e8c3f10");

        /// <summary>
        /// Failure definitions are registered once, at application start.
        /// </summary>
        public static void Initialise()
        {
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Warning, Localizer.Translate("Cannot add tree to assembly"));
        }

        public static bool Post(Document doc, out ElementId elementId)
        {
            elementId = null;
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("CannotAddTreeToAssembly");
                doc.PostFailure(new FailureMessage(new FailureDefinitionId(Guid)));
                return transaction.Commit() == TransactionStatus.Committed;
            }
        }
    }
}

using Autodesk.Revit.DB;

namespace ModifyTopography.Common.Transactions
{
    /// <summary>
    /// An empty transaction started and committed at once, so that a transaction group with no
    /// other change still closes with one entry (the tool's cancel path).
    /// </summary>
    internal class FakeTransaction
    {
        public FakeTransaction(Document document)
        {
            using (var transaction = new Transaction(document, "Fake"))
            {
                transaction.Start();
                transaction.Commit();
            }
        }
    }
}

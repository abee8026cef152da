/*
 * Wraps a Revit TransactionGroup started on construction, so the transactions run inside it are
 * kept or undone together.
 */
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public class RevitTransactionGroup : ITransaction
    {
        private readonly TransactionGroup transactionGroup;

        public RevitTransactionGroup(Document document, string name)
        {
            transactionGroup = new TransactionGroup(document, name);
            transactionGroup.Start();
        }

        public void Commit()
        {
            // Assimilate merges the group's committed transactions into one undo step named after
            // the group.
            transactionGroup.Assimilate();
        }

        public void RollBack()
        {
            transactionGroup.RollBack();
        }

        public void Dispose()
        {
            transactionGroup.Dispose();
        }
    }
}

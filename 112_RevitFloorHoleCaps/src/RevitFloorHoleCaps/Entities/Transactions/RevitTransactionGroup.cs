/*
 * Wraps a Revit TransactionGroup that starts on construction.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Transactions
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
            // Assimilate merges the group's committed transactions into a single undo entry under
            // the group name, rather than leaving them as separate entries.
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

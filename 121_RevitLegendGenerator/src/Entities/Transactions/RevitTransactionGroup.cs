/*
 * Wraps a Revit transaction group that starts on construction. Commit assimilates the inner
 * transactions into a single undo entry under the group's name.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions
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
            // Assimilate merges the committed inner transactions into one entry rather than
            // keeping them separate.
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

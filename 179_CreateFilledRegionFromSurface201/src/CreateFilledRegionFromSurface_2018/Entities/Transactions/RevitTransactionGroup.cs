/*
 * Wraps a Revit transaction group started in the constructor. Commit merges the transactions run
 * inside it into a single undo entry under the group's name, while RollBack undoes all of them.
 */
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
    public class RevitTransactionGroup : ITransaction
    {
        private readonly TransactionGroup _transactionGroup;

        public RevitTransactionGroup(Document document, string name)
        {
            _transactionGroup = new TransactionGroup(document, name);
            _transactionGroup.Start();
        }

        public void Commit()
        {
            _transactionGroup.Assimilate();
        }

        public void RollBack()
        {
            _transactionGroup.RollBack();
        }

        public void Dispose()
        {
            _transactionGroup.Dispose();
        }
    }
}

/*
 * Wraps a Revit transaction group started at construction. Commit assimilates the group, merging
 * the transactions committed inside it into one undo entry under the group's name, while RollBack
 * undoes all of them.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Transactions
{
    public class RevitTransactionGroup : ITransaction
    {
        private readonly TransactionGroup _transaction;

        public RevitTransactionGroup(Document document, string name)
        {
            _transaction = new TransactionGroup(document, name);
            _transaction.Start();
        }

        public void Commit()
        {
            _transaction.Assimilate();
        }

        public void RollBack()
        {
            _transaction.RollBack();
        }

        public void Dispose()
        {
            _transaction.Dispose();
        }
    }
}

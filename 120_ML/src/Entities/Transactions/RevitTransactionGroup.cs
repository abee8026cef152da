/*
 * Wraps a Revit TransactionGroup that starts on construction; Commit assimilates its transactions
 * into a single undo entry, and RollBack undoes all of them.
 */
namespace ML.Entities.Transactions {
    using Autodesk.Revit.DB;
    public class RevitTransactionGroup: ITransaction {
        private readonly TransactionGroup _transactionGroup;
        public RevitTransactionGroup(Document document, string name) {
            _transactionGroup = new TransactionGroup(document, name);
            _transactionGroup.Start();
        }
        public void Commit() {
            _transactionGroup.Assimilate();
        }
        public void RollBack() {
            _transactionGroup.RollBack();
        }
        public void Dispose() {
            _transactionGroup.Dispose();
        }
    }
}

/*
 * Groups the transactions started while it is open; its Commit assimilates them into a single undo
 * entry under the group's name.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions;

public class RevitTransactionGroup : ITransaction {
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

/*
 * Chooses how to open a change scope on a document: a nested sub-transaction or a new transaction,
 * plus transaction groups.
 */
namespace ML.Entities.Transactions {
    using Autodesk.Revit.DB;
    public class RevitTransactionFactory: ITransactionFactory {
        public RevitTransactionFactory() {
        }
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false) {
            // A document that is already modifiable is inside an open transaction, so a
            // sub-transaction is nested instead; in that case the name and swallowAllWarnings are
            // ignored.
            var result = document.IsModifiable ?
                             (ITransaction)new RevitSubTransaction(document) :
                             new RevitTransaction(document, name, swallowAllWarnings);

            return result;
        }
        public ITransaction StartTransactionGroup(Document document, string name) {
            return new RevitTransactionGroup(document, name);
        }
    }
}

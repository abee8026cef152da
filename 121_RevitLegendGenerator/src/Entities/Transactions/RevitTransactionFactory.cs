/*
 * Picks how to open an edit scope. A document that is already modifiable is inside an outer
 * transaction, so a nested sub-transaction is used. Otherwise a new named transaction is started.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            // A sub-transaction takes no name, so the name is used only in the top-level case.
            return document.IsModifiable
                ? new RevitSubTransaction(document)
                : new RevitTransaction(document, name);
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            return new RevitTransactionGroup(document, name);
        }
    }
}

/*
 * Chooses a sub-transaction when the document is already modifiable, otherwise a new named
 * transaction; transaction groups are always created fresh.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Transactions
{
    public class RevitTransactionFactory:ITransactionFactory
    {
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            // Inside an open transaction, the name is not used.
            if (document.IsModifiable) return new RevitSubTransaction(document);
            return new RevitTransaction( document, name);
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            return new RevitTransactionGroup(document, name);
        }
    }
}

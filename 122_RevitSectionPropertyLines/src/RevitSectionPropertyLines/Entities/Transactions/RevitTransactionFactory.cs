/*
 * Picks the kind of ITransaction for a change: a sub-transaction inside an already open
 * transaction, otherwise a named top-level transaction, and a transaction group on request.
 */
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        public RevitTransactionFactory()
        {
        }

        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            // IsModifiable is true while a transaction is open, and then a new Transaction cannot
            // start; the name only labels the top-level case.
            if (document.IsModifiable)
            {
                return new RevitSubTransaction(document);
            }

            return new RevitTransaction(document, name);
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            return new RevitTransactionGroup(document, name);
        }
    }
}

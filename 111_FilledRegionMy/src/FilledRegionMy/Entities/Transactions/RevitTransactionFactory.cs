using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        public RevitTransactionFactory()
        {
        }

        /// <summary>
        /// Opens a sub-transaction when a transaction is already running, otherwise a new top-level
        /// one, which deletes its warnings only when swallowAllWarnings is set.
        /// </summary>
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            ITransaction newTransaction;

            if (document.IsModifiable)
            {
                newTransaction = new RevitSubTransaction(document);
            }
            else
            {
                newTransaction = new RevitTransaction(document, name, swallowAllWarnings);
            }

            return newTransaction;
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            var newTransaction = new RevitTransactionGroup(document, name);

            return newTransaction;
        }
    }
}

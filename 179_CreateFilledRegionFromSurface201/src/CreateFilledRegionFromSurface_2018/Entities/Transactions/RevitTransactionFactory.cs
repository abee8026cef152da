using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        /// <summary>
        /// An open transaction cannot contain another transaction, so nesting uses a
        /// sub-transaction. A top-level one deletes its warnings only when swallowAllWarnings is set.
        /// </summary>
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            return document.IsModifiable
                ? new RevitSubTransaction(document)
                : (ITransaction) new RevitTransaction(document, name, swallowAllWarnings);
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            return new RevitTransactionGroup(document, name);
        }
    }
}

using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        /// <summary>
        /// An open transaction cannot contain another transaction, so nesting uses a
        /// sub-transaction. The swallowAllWarnings flag is not read.
        /// </summary>
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            return document.IsModifiable
                ? new RevitSubTransaction(document)
                : (ITransaction) new RevitTransaction(document, name);
        }

        public ITransaction StartTransactionGroup(Document document, string name)
        {
            return new RevitTransactionGroup(document, name);
        }
    }
}

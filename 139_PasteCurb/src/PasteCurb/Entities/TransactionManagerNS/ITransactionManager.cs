using Autodesk.Revit.DB;

namespace PasteCurb.Entities.TransactionManagerNS
{
    public interface ITransactionManager
    {
        void AvailableWarningsAsModeless(Transaction transaction);

        void AvailableWarningsAsModeless(TransactionGroup transactionGroup);
    }
}

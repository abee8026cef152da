/*
 * Turns off forced modal failure handling on a transaction or a transaction group, so their
 * warnings need not be handled modally.
 */
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.TransactionManagerNS
{
    public class TransactionManager : ITransactionManager
    {
        public void AvailableWarningsAsModeless(Transaction transaction)
        {
            // The options are read, changed and written back with SetFailureHandlingOptions so
            // that the change applies to the transaction.
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
        }

        public void AvailableWarningsAsModeless(TransactionGroup transactionGroup)
        {
            transactionGroup.IsFailureHandlingForcedModal = false;
        }
    }
}

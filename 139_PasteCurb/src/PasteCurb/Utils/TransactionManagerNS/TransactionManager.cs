using Autodesk.Revit.DB;

namespace PasteCurb.Utils.TransactionManagerNS
{
    /// <summary>
    /// Failure handling of the handlers' transactions.
    /// </summary>
    public static class TransactionManager
    {
        /// <summary>
        /// With false, warnings raised in the transaction are shown without blocking.
        /// </summary>
        public static void SetModalWarnings(Transaction transaction, bool isModal)
        {
            var options = transaction.GetFailureHandlingOptions();
            options.SetForcedModalHandling(isModal);
            transaction.SetFailureHandlingOptions(options);
        }
    }
}

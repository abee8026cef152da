/*
 * Turns off forced modal failure handling for a transaction or a transaction group, so Revit can
 * show warnings modelessly instead of in a blocking dialog.
 */
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.TransactionManagerNS;

public class TransactionManager : ITransactionManager
{
    public void AvailableWarningsAsModeless(Transaction transaction)
    {
        var options = transaction.GetFailureHandlingOptions();
        options.SetForcedModalHandling(false);
        transaction.SetFailureHandlingOptions(options);
    }

    public void AvailableWarningsAsModeless(TransactionGroup transactionGroup)
    {
        transactionGroup.IsFailureHandlingForcedModal = false;
    }
}

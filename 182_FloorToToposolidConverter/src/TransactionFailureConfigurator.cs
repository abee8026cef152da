/*
 * Prepares a transaction's failure handling before it commits: modal failure handling is not
 * forced, and a FailurePreprocessor is attached to process the failures raised at commit.
 */
using Autodesk.Revit.DB;

internal sealed class TransactionFailureConfigurator : HostLocator
{
    public TransactionFailureConfigurator() { }

    public void LocateHosts(Transaction transaction)
    {
        var failureHandlingOptions = transaction.GetFailureHandlingOptions();
        failureHandlingOptions.SetForcedModalHandling(false);
        failureHandlingOptions.SetFailuresPreprocessor(new FailurePreprocessor());
        transaction.SetFailureHandlingOptions(failureHandlingOptions);
    }
}

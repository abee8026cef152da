/*
 * Wraps a top-level Revit transaction that is started at construction. Its failure handling is
 * configured before Start, so warnings raised at commit are deleted instead of shown. Errors are
 * left to Revit's normal processing.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions;

public class RevitTransaction : ITransaction {
    private readonly Transaction _transaction;

    public RevitTransaction(Document document, string name) {
        _transaction = new Transaction(document, name);
        
        ConfigureFailureHandling();

        _transaction.Start();
    }
    
    public void Commit() {
        _transaction.Commit();
    }

    public void RollBack() {
        _transaction.RollBack();
    }

    public void Dispose() {
        _transaction.Dispose();
    }

    /// <summary>
    /// SetClearAfterRollback(true) drops pending failure messages when the transaction rolls back,
    /// so they are not reported afterwards.
    /// </summary>
    private void ConfigureFailureHandling() {
        var failureOptions = _transaction.GetFailureHandlingOptions();
        failureOptions.SetFailuresPreprocessor(new NoResolvingWarningsFailureProcessor());
        failureOptions.SetClearAfterRollback(true);
        _transaction.SetFailureHandlingOptions(failureOptions);
    }
    
    /// <summary>
    /// DeleteAllWarnings removes only warning-severity failures. Returning Continue lets commit
    /// proceed with any remaining errors handled normally.
    /// </summary>
    private sealed class NoResolvingWarningsFailureProcessor : IFailuresPreprocessor {
        public FailureProcessingResult PreprocessFailures(FailuresAccessor accessor) {
            accessor.DeleteAllWarnings();
            return FailureProcessingResult.Continue;
        }
    }
}

/*
 * Wraps a named Revit Transaction that starts on construction and discards every warning raised
 * during it. Commit, RollBack and Dispose pass straight through to the wrapped transaction.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction revitTransaction;

        public RevitTransaction(Document document, string name)
        {
            revitTransaction = new Transaction(document, name);
            // Failure handling is configured before Start, so it covers the whole transaction.
            SetupErrorHandling();
            revitTransaction.Start();

        }

        public void Commit()
        {
            revitTransaction.Commit();
        }

        public void RollBack()
        {
            revitTransaction.RollBack();
        }

        public void Dispose()
        {
            revitTransaction.Dispose();
        }
        private void SetupErrorHandling()
        {
            var failureHandlingOptions = revitTransaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new FailureWarningsPreprocessor());
            // Failures posted during a rolled-back transaction are cleared rather than kept.
            failureHandlingOptions.SetClearAfterRollback(true);
            revitTransaction.SetFailureHandlingOptions( failureHandlingOptions);
        }

        private sealed class FailureWarningsPreprocessor : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Only warnings are deleted; errors remain for Revit's normal failure processing.
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}

/*
 * Wraps a top-level Revit Transaction that starts in its constructor with a failure preprocessor
 * attached, so warnings raised during it are deleted instead of shown.
 */
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction transaction;

        public RevitTransaction(global::Autodesk.Revit.DB.Document document, string name)
        {
            transaction = new Transaction(document, name);
            SetWarningSwallower();
            transaction.Start();
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public void RollBack()
        {
            transaction.RollBack();
        }

        public void Dispose()
        {
            transaction.Dispose();
        }

        private void SetWarningSwallower()
        {
            var options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new FailuresPreprocessor());
            // Failure messages are cleared when the transaction is rolled back.
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
        }

        private sealed class FailuresPreprocessor : IFailuresPreprocessor
        {
            public global::Autodesk.Revit.DB.FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Only warnings are removed; errors stay and are still processed after Continue.
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}

/*
 * Wraps a named top-level Revit transaction that starts in its constructor. Failure handling is
 * set up before Start, and it deletes every warning so that warnings neither stop the commit nor
 * prompt the user. ClearAfterRollback is also switched on.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction transaction;

        public RevitTransaction(Document document, string name)
        {
            transaction = new Transaction(document, name);
            // Failure handling options are applied before Start, so they already cover every
            // change made inside the transaction.
            SetFailureHandlingOptions();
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

        private void SetFailureHandlingOptions()
        {
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new WarningSuppressor());
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
        }

        private sealed class WarningSuppressor : IFailuresPreprocessor
        {
            /// <summary>
            /// Removes warnings only; the Continue result lets processing go on for anything left.
            /// </summary>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}

/*
 * Wraps a Revit transaction that is named, given its failure handling and started in the
 * constructor; Commit, RollBack and Dispose forward to it.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction _transaction;

        public RevitTransaction(Document document, string name, bool swallowAllWarnings)
        {
            _transaction = new Transaction(document, name);
            ConfigureWarningHandling(swallowAllWarnings);
            _transaction.Start();
        }

        public void Commit()
        {
            _transaction.Commit();
        }

        public void RollBack()
        {
            _transaction.RollBack();
        }

        public void Dispose()
        {
            _transaction.Dispose();
        }

        private void ConfigureWarningHandling(bool swallowAllWarnings)
        {
            var failureHandlingOptions = _transaction.GetFailureHandlingOptions();
            if (swallowAllWarnings)
                failureHandlingOptions.SetFailuresPreprocessor(new FailureHandler());
            // Failures raised in a rolled-back transaction are cleared rather than kept.
            failureHandlingOptions.SetClearAfterRollback(true);
            _transaction.SetFailureHandlingOptions(failureHandlingOptions);
        }

        /// <summary>
        /// Deletes every warning and continues; DeleteAllWarnings leaves errors alone, so they
        /// still go through normal failure handling.
        /// </summary>
        private class FailureHandler : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                failuresAccessor.DeleteAllWarnings();
                var result = FailureProcessingResult.Continue;

                return result;
            }
        }
    }
}

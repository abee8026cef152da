/*
 * Wraps a top-level Revit transaction that is configured and started in the constructor, so
 * callers get an already open transaction to commit, roll back or dispose.
 */
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction _transaction;

        public RevitTransaction(Document document, string name, bool swallowAllWarnings)
        {
            _transaction = new Transaction(document, name);
            SetTransactionOptions(swallowAllWarnings);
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

        private void SetTransactionOptions(bool swallowAllWarnings)
        {
            var options = _transaction.GetFailureHandlingOptions();
            // With the flag set, deletes every warning so they never interrupt the user. Errors
            // still go through normal failure handling.
            if (swallowAllWarnings)
                options.SetFailuresPreprocessor(new WarningDismisser());
            // Failure messages left after a rollback are cleared instead of being shown to the
            // user.
            options.SetClearAfterRollback(true);
            _transaction.SetFailureHandlingOptions(options);
        }

        private sealed class WarningDismisser : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Returning Continue lets Revit carry on with the transaction after the deletion.
                failuresAccessor.DeleteAllWarnings();
                return FailureProcessingResult.Continue;
            }
        }
    }
}

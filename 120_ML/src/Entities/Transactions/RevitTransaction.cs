/*
 * Wraps a Revit Transaction that starts on construction, optionally with a failures preprocessor
 * that deletes every warning before commit. Commit, RollBack and Dispose forward directly to the
 * wrapped transaction.
 */
namespace ML.Entities.Transactions {
    using Autodesk.Revit.DB;
    public class RevitTransaction: ITransaction {
        private readonly Transaction _transaction;
        public RevitTransaction(Document document, string name, bool swallowAllWarnings) {
            _transaction = new Transaction(document, name);
            var failureOptions = _transaction.GetFailureHandlingOptions();
            if(swallowAllWarnings) {
                failureOptions.SetFailuresPreprocessor(new WarningsSwallower());
            }
            // Asks Revit not to force modal handling of failures raised by this transaction.
            failureOptions.SetForcedModalHandling(false);
            _transaction.SetFailureHandlingOptions(failureOptions);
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

        private sealed class WarningsSwallower: IFailuresPreprocessor {
            /// <summary>
            /// Only warnings are deleted; returning Continue lets failure processing go on, so
            /// errors are still reported.
            /// </summary>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor) {
                failuresAccessor.DeleteAllWarnings();
                var result = FailureProcessingResult.Continue;
                return result;
            }
        }
    }
}

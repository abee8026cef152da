using Autodesk.Revit.DB;

namespace RentaVex.FailureProcesors
{
    /// <summary>
    ///     Error swallower
    /// </summary>
    public class ErrorSwallower : IFailuresPreprocessor
    {
        #region Implementation of IFailuresPreprocessor

        /// <summary>
        ///     Deletes the warnings of the transaction; when the failures are more severe than warnings,
        ///     resolves the first one and ends the processing.
        /// </summary>
        /// <param name="failuresAccessor">
        ///     The failures accessor (active instance of FailuresAccessor) through which API clients
        ///     can perform actions on failures and get information about failures and failing elements.
        /// </param>
        /// <returns>The failure processing result.</returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            foreach (var failure in failuresAccessor.GetFailureMessages())
            {
                var failureDefinitionId = failure.GetFailureDefinitionId();
                // The severity comes from this message, so warnings and errors in the loop take
                // their own branch.
                var failureSeverity = failure.GetSeverity();
                bool isWarningSeverity = failureSeverity == FailureSeverity.Warning;
                                
                if (isWarningSeverity)
                {
                    failuresAccessor.DeleteWarning(failure);
                }
                else
                {
                    failuresAccessor.ResolveFailure(failure);
                    // Returns after the first non-warning, so the remaining messages are never
                    // visited, and the transaction is rolled back instead of committed.
                    return FailureProcessingResult.ProceedWithRollBack;
                }
            }

            // Reached only when every message was a warning and was deleted, so the commit goes
            // ahead.
            return FailureProcessingResult.Continue;
        }

        /// <summary>
        /// Call this before Commit, because Revit runs the preprocessor while the transaction is
        /// being committed.
        /// </summary>
        public static void Set(Transaction trans)
        {
            //设置trans的FailureHandlingOptions以处理有些时候的未知错误问题。
            FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new ErrorSwallower());

            trans.SetFailureHandlingOptions(failOpt);
        }

        #endregion
    }
}

/*
 * Installs itself as the failures preprocessor of a Revit transaction. When a commit raises a
 * bad-railing, variable-sketch or failed rail-geometry failure, it records the elements involved,
 * deletes warnings, resolves errors and lets the commit proceed. Set must be called on each
 * transaction before it commits, since it also clears the ids from the previous run; GetFailingIds
 * is read afterwards.
 */
namespace PasteCurb.Entities.SetHostFailurePreprocessorNS
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using static Autodesk.Revit.DB.BuiltInFailures;

    public class SetHostFailurePreprocessor : ISetHostFailurePreprocessor, IFailuresPreprocessor
    {
        /// <summary>
        /// Failure definitions that trigger suppression; any other failure on its own leaves
        /// processing to Revit.
        /// </summary>
        private readonly IList<FailureDefinitionId> _failuresNeedToBeDeleted = new List<FailureDefinitionId>
            {
                StairRampFailures.BadRailingsError,
                SketchFailures.VarSketchInElementFailure,
                StairRampFailures.CannotCreateRailGeom
            };
        private IList<ElementId> _failingIds = new List<ElementId>();

        public SetHostFailurePreprocessor() { }

        public void Set(Transaction trans)
        {
            FailureHandlingOptions failureHandlingOptions = trans.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(this);
            // Failures are cleared if the transaction rolls back.
            failureHandlingOptions.SetClearAfterRollback(true);
            trans.SetFailureHandlingOptions(failureHandlingOptions);
            _failingIds = new List<ElementId>();
        }

        /// <summary>
        /// The same element can appear in several messages, so duplicates are removed here.
        /// </summary>
        public IList<ElementId> GetFailingIds() => _failingIds.Distinct().ToList();

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

            if (!failureMessages.Where(IsFailureContained).Any())
                return FailureProcessingResult.Continue;

            // Ids are taken from all failure messages, not only from the matching ones.
            IEnumerable<ElementId> failingIds = failureMessages.SelectMany(x => x.GetFailingElementIds());

            _failingIds = _failingIds.Concat(failingIds).ToList();

            failuresAccessor.DeleteAllWarnings();
            // Resolving every error-severity message lets the commit proceed instead of stopping
            // on the failure.
            failuresAccessor.ResolveFailures(failuresAccessor.GetFailureMessages(FailureSeverity.Error));
            return FailureProcessingResult.ProceedWithCommit;
        }

        private bool IsFailureContained(FailureMessageAccessor f) => _failuresNeedToBeDeleted.Any(x => x == f.GetFailureDefinitionId());
    }
}

/*
 * Lets a Revit transaction commit despite specific railing and sketch failures while recording
 * which elements caused them. Set installs this object as the transaction's failures preprocessor
 * and resets the recorded ids, so it must be called for each transaction before commit.
 * PreprocessFailures then appends failing ids, and GetFailingIds returns them without duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.SetHostFailurePreprocessorNS
{
    public class SetHostFailurePreprocessor : ISetHostFailurePreprocessor, IFailuresPreprocessor
    {
        private readonly IList<FailureDefinitionId> _failureDefinitionIds = new List<FailureDefinitionId>()
        {
            BuiltInFailures.StairRampFailures.BadRailingsError,
            BuiltInFailures.SketchFailures.VarSketchInElementFailure,
            BuiltInFailures.StairRampFailures.CannotCreateRailGeom
        };

        private IList<ElementId> _failingIds = new List<ElementId>();
        public void Set(Transaction trans)
        {
            var options = trans.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(this);
            // Failures are cleared if the transaction rolls back.
            options.SetClearAfterRollback(true);
            trans.SetFailureHandlingOptions(options);
            _failingIds = new List<ElementId>();
        }

        public IList<ElementId> GetFailingIds()
        {
            return _failingIds.Distinct().ToList();
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> messages = failuresAccessor.GetFailureMessages();
            if (!messages.Where(FailurePredicate).Any())
            {
                return FailureProcessingResult.Continue;
            }

            // трансакция содержит ошибку заданную в _failureDefinitionIds
            var newFailingIds = messages.SelectMany(e => e.GetFailingElementIds());
            _failingIds = _failingIds.Concat(newFailingIds).ToList();
            failuresAccessor.DeleteAllWarnings();
            failuresAccessor.ResolveFailures(failuresAccessor.GetFailureMessages(FailureSeverity.Error));
            return FailureProcessingResult.ProceedWithCommit;
        }

        private bool FailurePredicate(FailureMessageAccessor e)
        {
            return _failureDefinitionIds.Any(id => e.GetFailureDefinitionId() == id);
        }
    }
}

using Autodesk.Revit.DB;
using static RevitFloorHoleCaps.IoC.IoCContainer;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public class DeleteAllWarnings : IFailuresPreprocessor
    {
        /// <summary>
        /// Warnings are deleted; the first failure that is not a warning is resolved and the commit
        /// proceeds without looking at later messages.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
        {
            foreach (FailureMessageAccessor f in a.GetFailureMessages())
            {
                // The severity is read from the accessor as a whole, not from each message, so
                // every message in one pass gets the same branch.
                FailureSeverity fseverity = a.GetSeverity();
                FailureDefinitionId id = f.GetFailureDefinitionId();

                if (fseverity == FailureSeverity.Warning)
                {
                    a.DeleteWarning(f);
                }
                else
                {
                    a.ResolveFailure(f);
                    return FailureProcessingResult.ProceedWithCommit;
                }

            }
            return FailureProcessingResult.Continue;

        }

    }
}

/*
 * Revit failure preprocessor that deletes every warning-severity message and leaves errors and
 * other severities in place.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace prjUE
{
    public class WarningSwallower : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                IList<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages();
                foreach (FailureMessageAccessor f in failList)
                {
                    var failId = f.GetFailureDefinitionId();
                    // Only warnings are deleted here, and errors still reach Revit's normal
                    // failure handling.
                    if (f.GetSeverity() == FailureSeverity.Warning) failuresAccessor.DeleteWarning(f);
                }
                // Continue lets processing go on with whatever failures remain.
                return FailureProcessingResult.Continue;
            }
        }
}

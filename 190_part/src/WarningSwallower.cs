/*
 * Lets a Revit transaction proceed past warnings by deleting them from the failure list; failures
 * of any other severity are left in place.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using SD = System.Diagnostics;
using ARDB = Autodesk.Revit.DB;

public class WarningSwallower : IFailuresPreprocessor
{
    public WarningSwallower() { }

    /// <summary>
    /// Every warning is deleted, then processing continues.
    /// </summary>
    public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
    {
        IList<FailureMessageAccessor> failures = a.GetFailureMessages();

        foreach (FailureMessageAccessor f in failures)
        {
            FailureDefinitionId id = f.GetFailureDefinitionId();
            if (f.GetSeverity() == FailureSeverity.Warning) a.DeleteWarning(f);
        }
        // Continue is returned even when there was nothing to delete.
        return FailureProcessingResult.Continue;
    }
}

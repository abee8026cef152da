/*
 * Handles Revit failure processing by deleting all warnings, then walking the reported failure
 * messages. Each message's definition GUID is matched against one list of failures that request
 * rollback of the transaction and another list of warnings to delete individually.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GeometryConverter;

static class Failures
{
    static List<FailureDefinitionId> _failureErrors = new List<FailureDefinitionId>()
    {
        BuiltInFailures.InaccurateFailures.InaccurateSketchLine,
        BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold
    };

    static List<FailureDefinitionId> _failureWarnings = new List<FailureDefinitionId>()
    {
        BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold
    };

    public static void FailuresProcessingHandler(object sender, EventArgs args)
    {
        var arg = args as FailuresProcessingEventArgs;
        FailuresAccessor failuresAccessor = arg.GetFailuresAccessor();
        failuresAccessor.DeleteAllWarnings();
        List<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages().ToList<FailureMessageAccessor>();
        foreach (var f in failures)
        {
            // Failures are identified by the GUID of their definition id, and both lists are
            // matched the same way.
            Guid guidFailure = (f.GetFailureDefinitionId() as GuidEnum).Guid;
            bool isError = _failureErrors.Exists(x => (x as GuidEnum).Guid.Equals(guidFailure));

            // The rollback list is checked first, so FloorSlopeExceedsThreshold, which is in both
            // lists, always requests rollback and never reaches the warning branch.
            if (isError)
                arg.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
            else
            {
                bool isWarning = _failureWarnings.Exists(x => (x as GuidEnum).Guid.Equals(guidFailure));
                if (isWarning)
                    failuresAccessor.DeleteWarning(f);
            }
        }
    }
}

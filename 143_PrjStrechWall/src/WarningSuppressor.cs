using System.Collections.Generic;
using Autodesk.Revit.DB;
using FailureProcessingResult = Autodesk.Revit.DB.FailureProcessingResult;

internal sealed class WarningSuppressor : IFailuresPreprocessor
{
    public WarningSuppressor()
    {
    }
    public FailureProcessingResult PreprocessFailures(FailuresAccessor fail)
    {
        IList<FailureMessageAccessor> ls =
            fail.GetFailureMessages();
        // Every warning-severity failure message is passed to DeleteWarning, regardless of its definition id; the
        // id lookup result is unused.
        foreach (FailureMessageAccessor current in ls)
        {
            current.GetFailureDefinitionId();
            if (current.GetSeverity() == FailureSeverity.Warning)
                fail.DeleteWarning(current);
        }
        // Continue lets the transaction commit once the warnings are removed.
        return FailureProcessingResult.Continue;
    }
}

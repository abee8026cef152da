using Autodesk.Revit.DB;
using System.Collections.Generic;
using SD = System.Diagnostics;
using ARDB = Autodesk.Revit.DB;

public class WarningSwallower : IFailuresPreprocessor
{
    public WarningSwallower() { }

    /// <summary>
    /// Every failure message is deleted as a warning, then processing continues.
    /// </summary>
    public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
    {
        IList<FailureMessageAccessor> failures = a.GetFailureMessages();

        foreach (FailureMessageAccessor f in failures)
        {
            // The id is read but not used.
            FailureDefinitionId id = f.GetFailureDefinitionId();
            a.DeleteWarning(f);
        }
        return FailureProcessingResult.Continue;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

/// <summary>
/// The failures handler the modes attach to the application while they edit (158 holds it as
/// FailureHandling.ProcessFailures): warnings are deleted, the sketch "no loops" failures are
/// resolved, the site failures let the transaction commit, and the ignored ones are deleted.
/// </summary>
public static partial class FailureEventHandlers
{
    public static void OnFailuresProcessing(object sender, EventArgs args)
    {
        var processingArgs = args as FailuresProcessingEventArgs;
        var accessor = processingArgs.GetFailuresAccessor();
        accessor.DeleteAllWarnings();
        foreach (FailureMessageAccessor message in accessor.GetFailureMessages().ToList())
        {
            Guid definitionGuid = message.GetFailureDefinitionId().Guid;
            if (_sketchLoopFailures.Exists(definition => definitionGuid.Equals(definition.Guid)))
                accessor.ResolveFailure(message);
            else if (_ignoredSiteFailures.Exists(definition => definitionGuid.Equals(definition.Guid)))
                processingArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
            else if (_ignoredTransactionFailures.Exists(definition => definitionGuid.Equals(definition.Guid)))
                accessor.DeleteWarning(message);
        }
    }
}

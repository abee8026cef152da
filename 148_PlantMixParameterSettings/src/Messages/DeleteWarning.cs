/*
 * Failure-processing handlers for Revit's FailuresProcessing event. One removes only wall-overlap
 * warnings; the other removes every message of warning severity and leaves errors for Revit to
 * handle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.Collections.Generic;
using System.Linq;

namespace PlantMixParameterSettings.Messages;

public static class DeleteWarning
{
    public static void DeleteDummyWallWarn(object sender, FailuresProcessingEventArgs e)
    {
        FailuresAccessor failAss = e.GetFailuresAccessor();
        // The messages are copied to a list before any are deleted, so the loop runs over a fixed
        // snapshot.
        List<FailureMessageAccessor> failMsgAccessors = failAss.GetFailureMessages().ToList();
        foreach (FailureMessageAccessor failMsgAccessor in failMsgAccessors)
        {         
            bool flag = failMsgAccessor.GetFailureDefinitionId()==BuiltInFailures.OverlapFailures.WallsOverlap;
            if (flag)
            {
                failAss.DeleteWarning(failMsgAccessor);
            }
        }
    }
    public static void EditFamilyWarnings(object sender, FailuresProcessingEventArgs e)
    {
        FailuresAccessor failAss = e.GetFailuresAccessor();
        List<FailureMessageAccessor> failMsgAccessors = failAss.GetFailureMessages().ToList();
        foreach (FailureMessageAccessor failMsgAccess in failMsgAccessors)
        {
            if (failMsgAccess.GetSeverity() == FailureSeverity.Warning)
                failAss.DeleteWarning(failMsgAccess);
        }
    }
}

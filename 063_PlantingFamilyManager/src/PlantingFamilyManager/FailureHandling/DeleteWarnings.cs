/*
 * Handlers for Revit's FailuresProcessing event that delete chosen warnings before Revit reports
 * them. Each one copies the current failure messages into a list and calls DeleteWarning on those
 * that match its rule. DeleteLineAxisWarning matches inaccurate lines, overlapping curves and
 * unjoinable elements. DeleteFloorWarnings matches floor and toposolid overlaps, floor slopes
 * above the threshold and inaccurate sketch lines. DeleteAllWarnings matches every
 * warning-severity message. RequestHandler detaches DeleteLineAxisWarning after an error and on
 * exit.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.FailureHandling
{
    public static class DeleteWarnings
    {
        public static void DeleteLineAxisWarning(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor _failAccessor = e.GetFailuresAccessor();
 
            // ToList takes a snapshot, so deleting warnings inside the loop does not change the
            // sequence being iterated.
            List<FailureMessageAccessor> failureMessages = _failAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor failureMessage in failureMessages)
            {
                // Matching is by failure definition id only; severity is not checked in this
                // handler or the floor one.
                var deleteCondition = failureMessage.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateLine ||
                                      failureMessage.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.CurvesOverlap ||
                                      failureMessage.GetFailureDefinitionId() == BuiltInFailures.JoinElementsFailures.CannotJoinElementsWarn;
                   
                if (deleteCondition)
                {
                    _failAccessor.DeleteWarning(failureMessage);
                }
            }
        }

        public static void DeleteFloorWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor _failAccessor = e.GetFailuresAccessor();

            List<FailureMessageAccessor> failureMessages = _failAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor failureMessage in failureMessages)
            {
                var deleteCondition = failureMessage.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.FloorsOverlap ||
                                      failureMessage.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.ToposolidFloorOverlap ||
                                      failureMessage.GetFailureDefinitionId() == BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold ||
                                      failureMessage.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateSketchLine;

                if (deleteCondition)
                {
                    _failAccessor.DeleteWarning(failureMessage);
                }
            }
        }
        public static void DeleteAllWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor _failAccessor = e.GetFailuresAccessor();

            List<FailureMessageAccessor> failureMessages = _failAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor failureMessage in failureMessages)
            {
                // Errors and any other non-warning severities are left for Revit to handle.
                if (failureMessage.GetSeverity() == FailureSeverity.Warning)
                    _failAccessor.DeleteWarning(failureMessage);
            }
        }
    }
}

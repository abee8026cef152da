/*
 * Handlers for the FailuresProcessing event that remove chosen warnings before Revit reports them.
 * Each handler copies the current failure messages into a list, checks every one, and calls
 * DeleteWarning on the matches. Messages that do not match are left for normal handling.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace PlantingFamilyManager.FailureHandling
{
    public static class DeleteWarnings
    {
        public static void DeleteLineAxisWarning(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();
            // ToList takes a copy, so the loop walks a fixed snapshot while warnings are being
            // removed.
            var fml = fa.GetFailureMessages().ToList();
            foreach (var f in fml)
            {
                if (f.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateLine
                    || f.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.CurvesOverlap
                    || f.GetFailureDefinitionId() == BuiltInFailures.JoinElementsFailures.CannotJoinElementsWarn)
                {
                    fa.DeleteWarning(f);
                }
            }
        }
        
        public static void DeleteFloorWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();
            var fml = fa.GetFailureMessages().ToList();
            foreach (var f in fml)
            {
                if (f.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.FloorsOverlap
                    || f.GetFailureDefinitionId() == BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold
                    || f.GetFailureDefinitionId() == BuiltInFailures.InaccurateFailures.InaccurateSketchLine)
                {
                    fa.DeleteWarning(f);
                }
            }
        }
        
        /// <summary>
        /// Removes every message of Warning severity whatever its kind; errors and other severities
        /// stay in place.
        /// </summary>
        public static void DeleteAllWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor fa = e.GetFailuresAccessor();
            var fml = fa.GetFailureMessages().ToList();
            foreach (var f in fml)
            {
                if (f.GetSeverity() == FailureSeverity.Warning)
                    fa.DeleteWarning(f);
            }
        }
    }
}

/*
 * Handlers for Revit's FailuresProcessing event that delete warnings before they are shown: one
 * removes only overlapping-wall warnings, the other removes every warning.
 */
namespace PlantMixParameterSettings.Messages
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    public static class DeleteWarning
    {
        /// <summary>
        /// Only WallsOverlap warnings are deleted; all other failures pass through unchanged.
        /// </summary>
        public static void DeleteDummyWallWarn(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            // ToList copies the messages, so the loop walks a fixed list while warnings are
            // deleted.
            List<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor fma in fmas)
            {
                if (fma.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.WallsOverlap)
                {
                    failuresAccessor.DeleteWarning(fma);
                }
            }
        }

        /// <summary>
        /// Deletes every warning while this handler is attached; errors are left to normal
        /// processing.
        /// </summary>
        public static void EditFamilyWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            List<FailureMessageAccessor> fmas = failuresAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor fma in fmas)
            {
                if (fma.GetSeverity() == FailureSeverity.Warning)
                    failuresAccessor.DeleteWarning(fma);
            }
        }
    }
}

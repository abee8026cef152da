using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace CurbRampCreator.FailureHandling
{
    /// <summary>
    /// Failure handlers attached only around a ramp's edits: they drop the warnings that reshaping
    /// the host slab raises, so the edits are not interrupted. Any other failure passes through.
    /// </summary>
    public static class DeleteWarnings
    {
        /// <summary>
        /// Drops the warning of a slab whose shape edit leaves it steeper than the host allows.
        /// </summary>
        public static void DeleteFloorThicknessWarning(object sender, FailuresProcessingEventArgs e)
        {
            Delete(e.GetFailuresAccessor(), BuiltInFailures.FloorFailures.FloorSlopeExceedsThreshold);
        }

        /// <summary>
        /// Drops the warning of a slightly off-axis sketch line left by the ramp's split lines.
        /// </summary>
        public static void DeleteSketchWarning(object sender, FailuresProcessingEventArgs e)
        {
            Delete(e.GetFailuresAccessor(), BuiltInFailures.InaccurateFailures.InaccurateSketchLine);
        }

        private static void Delete(FailuresAccessor failuresAccessor, FailureDefinitionId failureId)
        {
            // Copied to a list first, so a warning can be deleted while going through them.
            foreach (FailureMessageAccessor failureMessage in failuresAccessor.GetFailureMessages().ToList())
            {
                if (failureMessage.GetFailureDefinitionId() == failureId)
                {
                    failuresAccessor.DeleteWarning(failureMessage);
                }
            }
        }
    }
}

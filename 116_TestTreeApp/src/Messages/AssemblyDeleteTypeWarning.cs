namespace TestTreeApp.Messages
{
    using System.Linq;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    /// <summary>
    /// Attached around a disassembly's commit: the warnings it raises (the assembly type deleted
    /// with its last instance) are dropped, so that the user is not asked.
    /// </summary>
    public static class AssemblyDeleteTypeWarning
    {
        public static void FailureProcessor(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages().ToList())
            {
                if (failure.GetSeverity() == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(failure);
                }
            }
        }
    }
}

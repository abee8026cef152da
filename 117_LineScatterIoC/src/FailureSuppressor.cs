using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Turns failures raised during edits into a rollback instead of a dialog while Enabled is true.
/// </summary>
internal static class FailureSuppressor
{
    public static bool Enabled = true;

    /// <summary>
    /// Обрабатывает предупреждения.
    /// </summary>
    public static void OnFailuresProcessing(object sender, EventArgs e)
    {
        if (!Enabled)
        {
            return;
        }

        // Assumes the event is only wired to FailuresProcessing; any other argument type gives a
        // null here and a NullReferenceException on the next line.
        var failuresArgs = e as FailuresProcessingEventArgs;
        var failuresAccessor = failuresArgs.GetFailuresAccessor();
        var failureMessages = failuresAccessor.GetFailureMessages().ToList();
        foreach (var failureMessage in failureMessages)
        {
            // Setting the result once per message gives the same outcome as setting it once; with
            // no messages the result is left untouched.
            failuresArgs.SetProcessingResult(FailureProcessingResult.ProceedWithRollBack);
        }
    }
}

using System;

namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

/// <summary>
/// The tool's modes report an exception they swallow to the trace listeners.
/// </summary>
internal static class ExceptionExtensions
{
    public static void PrintError(this Exception exception)
    {
        System.Diagnostics.Trace.WriteLine(exception);
    }
}

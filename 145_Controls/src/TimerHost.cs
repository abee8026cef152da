namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class TimerHost : IStatusHandler
{
    /// <summary>
    /// A System.Timers timer fires on a thread-pool thread, so calls into the Revit API from it
    /// need to be passed to the API context.
    /// </summary>
    private System.Timers.Timer timer;
}

/*
 * Holds private state for tracking an extent: a running minimum that starts at double.MaxValue,
 * above any finite value, flags for a start, an end and the first item, and a list of
 * PolylineBuilder objects.
 */
using System.Collections.Generic;

internal sealed class ExtentTracker
{
    /// <summary>
    /// DebuggerBrowsable(Never) hides each of these fields from the debugger's variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private double minValue = double.MaxValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool hasStart = false;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool hasEnd = false;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool isFirst = true;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<PolylineBuilder> polylines = new List<PolylineBuilder>();
}

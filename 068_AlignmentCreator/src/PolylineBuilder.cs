/*
 * Holds the input points of a polyline build, the resulting polylines, break points and edges as
 * point pairs; the constructor passes its list straight on to Initialize.
 */
using System.Collections.Generic;

internal sealed partial class PolylineBuilder
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<Point2> sourcePoints;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<List<Point2>> polylines;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<Point2> breakPoints;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private List<(Point2, Point2)> edges;

    public PolylineBuilder(List<Point2> vectorList)
    {
        Initialize(vectorList);
    }
}

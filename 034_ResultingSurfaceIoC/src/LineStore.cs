namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;

/// <summary>
/// Keeps one TriangleLineCollector per IRevitLine, keyed by the line object.
/// </summary>
internal sealed class LineStore : ILineSession, IDisposable
{
    private Dictionary<IRevitLine, TriangleLineCollector> _collectors;

    public LineStore()
    {
    }

    /// <summary>
    /// Dispose replaces the map with a new empty one instead of setting it to null, so code using
    /// it after disposal finds no collectors rather than a null map.
    /// </summary>
    public void Dispose()
    {
        _collectors = new Dictionary<IRevitLine, TriangleLineCollector>();
    }
}

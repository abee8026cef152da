/*
 * Buffers sketch changes in three lists that the constructor creates empty: element–curve pairs
 * that were added, pairs that were removed, and element ids. All three fields are readonly, so the
 * list references stay fixed once built, and the buffer never holds a null list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Curve = Autodesk.Revit.DB.Curve;

internal sealed class SketchBuffer
{
    /// <summary>
    /// Tuples keep each element next to its curve, so the pair stays together in one entry.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IList<(Element element, Curve curve)> addedPairs;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IList<(Element element, Curve curve)> removedPairs;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IList<ElementId> elementIds;

    /// <summary>
    /// Initializes a new instance of the SketchBuffer class.
    /// </summary>
    public SketchBuffer()
    {
        this.removedPairs = new List<(Element element, Curve curve)>();
        this.addedPairs = new List<(Element element, Curve curve)>();
        this.elementIds = new List<ElementId>();
    }
}

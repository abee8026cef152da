using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Sketch command that works along the principal and diagonal directions of the plane.
/// </summary>
internal sealed class DirectionalSketch : SketchCommandBase
{
    private readonly SketchContext sketchContext;
    private readonly ElementCache elementCache;
    private IList<ElementId> createdElementIds;
    /// <summary>
    /// Four directions: the two axes and the two diagonals, normalized to unit length, each with
    /// zero Z so they lie in the XY plane.
    /// </summary>
    private IList<XYZ> directions = new List<XYZ>
    {
        XYZ.BasisX,
        XYZ.BasisY,
        new XYZ(1d, 1d, 0d).Normalize(),
        new XYZ(1d, -1d, 0d).Normalize()
    };

    /// <summary>
    /// Initializes a new instance of the DirectionalSketch class.
    /// </summary>
    public DirectionalSketch(SketchContext context, ElementCache cache)
    {
        sketchContext = context;
        elementCache = cache;
        // Ids of elements created by this command; starts empty.
        createdElementIds = new List<ElementId>();
    }
}

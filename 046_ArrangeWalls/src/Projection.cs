using ArrangeWalls.Common;
using Autodesk.Revit.DB;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A sample point on the path, flattened to Z = 0, with its normalized path parameter and a height
/// range.
/// </summary>
internal sealed class Projection
{
    public Projection(XYZ point)
    {
        this.Origin = GeometryExtensions.WithZ(point, 0.0);
    }
    public double Parameter = 0.0;

    public XYZ Origin = null;

    public List<XYZ> LayerPoints = new List<XYZ>();

    /// <summary>
    /// Null until a height range is computed; the constructor's gap filling sets it from a
    /// neighbour or collapses the range.
    /// </summary>
    public double? StartParameter = null;

    public double? EndParameter = null;

    /// <summary>
    /// The sample's point on the exterior side (its first layer point), or the path point when it has none.
    /// </summary>
    public XYZ GetJDs() => LayerPoints.FirstOrDefault() ?? Origin;

    /// <summary>
    /// The sample's point on the interior side (its last layer point), or the path point when it has none.
    /// </summary>
    public XYZ GetBoundaries() => LayerPoints.LastOrDefault() ?? Origin;
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Projects lines and points into the coordinate system of a plane.
/// </summary>
internal sealed partial class PlaneProjector
{
    /// <summary>
    /// Maps points into the plane's coordinate system; start points are projected once at
    /// construction.
    /// </summary>
    private readonly Transform transform;
    private readonly IList<Line> lines;
    private readonly bool isExtended;
    private readonly XYZ[] projectedStarts;

    /// <summary>
    /// Initializes a new instance of the PlaneProjector class.
    /// </summary>
    public PlaneProjector(Plane plane, IList<Line> lines, bool isExtended = false)
    {
        this.lines = lines;
        this.isExtended = isExtended;
        transform = GetTransform(plane);
        // Projects each line's start point; the order matches the input list of lines.
        projectedStarts = lines.Select(line => line.GetEndPoint(0)).Select(Project).ToArray();
    }
}

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// The points a mesh is built from (the terrain's reference surface points).
/// </summary>
internal sealed class PointSet
{
    public List<XYZ> Points;

    public PointSet(IEnumerable<XYZ> points)
    {
        Points = points?.ToList() ?? new List<XYZ>();
    }
}

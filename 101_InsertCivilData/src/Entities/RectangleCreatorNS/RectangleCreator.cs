/*
 * Builds R-tree boxes that enclose a curve's tessellated points, a point list, or a single point,
 * padded by tolerance on every side. The tolerance defaults to 0.01.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

namespace InsertCivilData.Entities.RectangleCreatorNS;

internal class RectangleCreator : IRectangleCreator
{
    public RectangleCreator()
    { }
    public Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.01)
    {
        IList<XYZ> points = curve.Tessellate();

        return GetRectangleFromPoints(points, tolerance);
    }

    /// <summary>
    /// Takes the min and max of each axis and widens them by tolerance, then narrows to float.
    /// Points (0,0,0) and (2,1,3) with tolerance 0.01 give X -0.01..2.01, Y -0.01..1.01 and Z
    /// -0.01..3.01. An empty list makes Min throw InvalidOperationException.
    /// </summary>
    public Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.01)
    {
        float minX = (float)(points.Min(s => s.X) - tolerance);
        float minY = (float)(points.Min(s => s.Y) - tolerance);
        float minZ = (float)(points.Min(s => s.Z) - tolerance);

        float maxX = (float)(points.Max(s => s.X) + tolerance);
        float maxY = (float)(points.Max(s => s.Y) + tolerance);
        float maxZ = (float)(points.Max(s => s.Z) + tolerance);

        var rectangle = new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);

        return rectangle;
    }

    /// <summary>
    /// A single point yields a cube with side 2·tolerance centred on it.
    /// </summary>
    public Rectangle GetRectangleFromPoints(XYZ point, double tolerance = 0.01)
    {
        return GetRectangleFromPoints(new List<XYZ>() { point }, tolerance);
    }
}

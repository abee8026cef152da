/*
 * Turns curves and points into 3D RTree boxes padded by a tolerance, with a curve reduced to its
 * tessellated points first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Plane = Autodesk.Revit.DB.Plane;

namespace InsertCivilData.Entities.RectangleCreatorNS;

internal class RectangleCreator : IRectangleCreator
{
    public RTree.Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.01)
    {
        var points = curve.Tessellate();
        var rectangle = GetRectangleFromPoints(points, tolerance);
        return rectangle;
    }

    /// <summary>
    /// Takes the min and max of each coordinate and widens both sides by tolerance; an empty list
    /// makes Min throw. The constructor order is minX, minY, maxX, maxY, minZ, maxZ.
    /// </summary>
    public RTree.Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.01)
    {
        var minX = (float)(points.Min(s => s.X) - tolerance);
        var minY = (float)(points.Min(s => s.Y) - tolerance);
        var minZ = (float)(points.Min(s => s.Z) - tolerance);

        var maxX = (float)(points.Max(s => s.X) + tolerance);
        var maxY = (float)(points.Max(s => s.Y) + tolerance);
        var maxZ = (float)(points.Max(s => s.Z) + tolerance);

        var rectangle = new RTree.Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
        return rectangle;
    }
        
    /// <summary>
    /// A single point gives a cube of side twice the tolerance: (1,2,3) with 0.01 spans 0.99 to
    /// 1.01, 1.99 to 2.01 and 2.99 to 3.01.
    /// </summary>
    public RTree.Rectangle GetRectangleFromPoints(XYZ point, double tolerance = 0.01)
    {
        var rectangle = GetRectangleFromPoints(new List<XYZ>{point}, tolerance);
        return rectangle;
    }

}

using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

// The other half of GeometryExtensions: a box's own coordinates taken into the model's.
static internal partial class GeometryExtensions
{
    // A point in the box's own coordinates, taken into the model's
    static public XYZ ProjectTo(this XYZ a, BoundingBoxXYZ b)
    {
        return b.Transform.OfPoint(a);
    }
}

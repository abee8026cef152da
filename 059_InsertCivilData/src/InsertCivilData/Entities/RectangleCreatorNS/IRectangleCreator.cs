/*
 * Declares building RTree.Rectangle bounds from a Revit curve, a list of points, or one point,
 * each taking a tolerance.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RectangleCreatorNS
{
    internal interface IRectangleCreator
    {
        RTree.Rectangle GetRectangleFromCurve(Curve curve, double tolerance);
        RTree.Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance);
        RTree.Rectangle GetRectangleFromPoints(XYZ point, double tolerance);
    }
}

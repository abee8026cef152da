/*
 * Contract that turns a Revit Curve, a list of XYZ points or a single point into an RTree
 * Rectangle. Each overload also takes a tolerance.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RectangleCreatorNS
{
    internal interface IRectangleCreator
    {
        Rectangle GetRectangleFromCurve(Curve curve, double tolerance);

        Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance);

        Rectangle GetRectangleFromPoints(XYZ point, double tolerance);
    }
}

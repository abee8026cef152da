/*
 * Contract building an RTree of curves at a tolerance, and a query Rectangle around a point for a
 * tolerance.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;

internal interface IRTreeBuilder
{
    RTree<Curve> BuildRTree(IList<Curve> curves, double tolerance);

    Rectangle CreateRectangle(XYZ point, double tolerance);
}

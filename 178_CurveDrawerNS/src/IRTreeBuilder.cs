/*
 * Builds RTree.Rectangle bounds for points, a curve or a BoundingBoxXYZ from a tolerance and an
 * isFlat flag. It also builds RTree indexes over curves, over points or over any list of items.
 */
using Rectangle = RTree.Rectangle;
using System.Reflection;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IRTreeBuilder
{
    RTree.Rectangle BuildIndex(IList<XYZ> points, double tolerance, bool isFlat);
    RTree.Rectangle BuildIndex(XYZ point, double tolerance, bool isFlat);
    RTree.Rectangle BuildIndex(Curve curve, double tolerance, bool isFlat);
    RTree.RTree<Curve> BuildIndex(IList<Curve> curves, double tolerance);
    RTree.RTree<XYZ> BuildIndex(IList<XYZ> points, double tolerance);
    RTree.Rectangle BuildIndex(BoundingBoxXYZ boundingBox);
    RTree.RTree<T> BuildIndex<T>(IList<T> items);
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Uses the RTree of curves to adjust the items near the given point.
/// </summary>
internal interface IContourPointAdjuster
{
    IList<CurveItem> AdjustContourPoints(Document doc, IList<CurveItem> items, RTree.RTree<Curve> tree, XYZ point);
}

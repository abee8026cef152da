using Autodesk.Revit.DB;

/// <summary>
/// Uses the RTree of curves to adjust the items near the given point.
/// </summary>
internal interface IContourPointAdjuster
{
    IList<CurveItem> AdjustContourPoints(Document doc, IList<CurveItem> items, RTree.RTree<Curve> tree, XYZ point);
}

namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Filters split lines against a curve tree relative to an origin.
/// </summary>
internal interface ILineFilter
{
    System.Collections.Generic.IList<SplitLine2> FilterLines(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<SplitLine2> lines, RTree.RTree<Autodesk.Revit.DB.Curve> curveTree, Autodesk.Revit.DB.XYZ origin);
}

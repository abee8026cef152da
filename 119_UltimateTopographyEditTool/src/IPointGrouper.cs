namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Groups split lines into sketch loops relative to an origin.
/// </summary>
internal interface IPointGrouper
{
    System.Collections.Generic.IList<SketchLoop> GroupPoints(System.Collections.Generic.IList<SplitLine2> lines, Autodesk.Revit.DB.XYZ origin);
}

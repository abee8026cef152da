namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Merges grouped lines into one list relative to an origin.
/// </summary>
internal interface ILineGrouper
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Line> GroupLines(System.Collections.Generic.IList<System.Collections.Generic.List<Autodesk.Revit.DB.Line>> lineGroups, Autodesk.Revit.DB.XYZ origin);
}

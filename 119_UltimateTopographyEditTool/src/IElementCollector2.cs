namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Collect takes curves grouped as a list of lists, one inner list per group.
/// </summary>
internal interface IElementCollector2
{
    void Clear();
    DeleteResult Collect(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<System.Collections.Generic.IList<Autodesk.Revit.DB.Curve>> curveGroups);
    System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> CollectIds(Autodesk.Revit.DB.Document document);
}

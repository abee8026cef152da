namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Builds an element filter from the toposolids that have been added or removed.
/// </summary>
internal interface IFilterProvider
{
    void AddFilter(Autodesk.Revit.DB.Toposolid toposolid);
    void RemoveFilter(Autodesk.Revit.DB.Toposolid toposolid);
    Autodesk.Revit.DB.ElementFilter CreateFilter();
}

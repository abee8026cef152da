/// <summary>
/// Builds an element filter from the toposolids that have been added or removed.
/// </summary>
internal interface IFilterProvider
{
    void AddFilter(Autodesk.Revit.DB.Toposolid toposolid);
    void RemoveFilter(Autodesk.Revit.DB.Toposolid toposolid);
    Autodesk.Revit.DB.ElementFilter CreateFilter();
}

using Autodesk.Revit.DB;

/// <summary>
/// Returns a Revit ElementFilter, usable with a FilteredElementCollector.
/// </summary>
internal interface IFilterProvider
{
    ElementFilter CreateFilter();
}

using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns a Revit ElementFilter, usable with a FilteredElementCollector.
/// </summary>
internal interface IFilterProvider
{
    ElementFilter CreateFilter();
}

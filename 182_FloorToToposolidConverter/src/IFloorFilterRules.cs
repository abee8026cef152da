using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// The rules for which elements count as floors to convert.
/// </summary>
internal interface IFloorFilterRules
{
    ElementFilter CreateFloorFilter();

    ISelectionFilter CreateFloorSelectionFilter();

    bool IsEligibleFloor(Element element);
}

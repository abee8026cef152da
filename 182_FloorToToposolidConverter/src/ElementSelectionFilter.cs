/*
 * Limits interactive picking to elements that pass the floor filter built from the rules and that
 * the rules do not report as eligible floors; every reference is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class ElementSelectionFilter:ISelectionFilter {
    private readonly IFloorFilterRules rules;
    private readonly ElementFilter elementFilter;

    public ElementSelectionFilter(IFloorFilterRules floorFilterRules) {
        rules=floorFilterRules;
        elementFilter=floorFilterRules.CreateFloorFilter();
    }


    public bool AllowElement(Element element) {
        return elementFilter.PassesFilter(element)&&!rules.IsEligibleFloor(element);
    }


    public bool AllowReference(Reference reference,XYZ position) {
        return true;
    }
}

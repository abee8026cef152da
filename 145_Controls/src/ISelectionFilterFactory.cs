using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Mixes two kinds of member. The Can and Is members answer a yes or no question about one element,
/// symbol or view. The Create members return Revit ISelectionFilter objects for PickObject-style
/// calls.
/// </summary>
internal interface ISelectionFilterFactory
{
    bool CanSelect(Element element);

    bool CanHighlight(Element element);

    bool CanEdit(Element element);

    /// <summary>
    /// The anchor is tested against a HashSet, so anchor equality decides the result.
    /// </summary>
    bool CanSelectWithin(Element element, HashSet<CurveAnchor> anchors, CurveAnchor anchor);

    ISelectionFilter CreateCurveFilter(IList<CurveAnchor> anchors, CurveAnchor anchor, IList<Curve> curves);

    /// <summary>
    /// The meaning of the final bool is set by the implementation.
    /// </summary>
    ISelectionFilter CreatePointFilter(UIDocument uidoc, XYZ point, IPlaneProcessor planeProcessor, bool flag);

    ISelectionFilter CreateElementFilter(UIDocument uidoc, ElementId id);

    bool IsFamilySymbolAllowed(FamilySymbol symbol);

    bool CanConnect(Element element);

    ISelectionFilter CreateElementIdFilter(ElementId id, UIDocument uidoc);

    /// <summary>
    /// Builds a filter for the given CadSelectionMode.
    /// </summary>
    ISelectionFilter CreateModeFilter(UIDocument uidoc, CadSelectionMode mode);

    ISelectionFilter CreateRestrictedFilter(UIDocument uidoc, IPositionSetter positionSetter);

    bool IsViewAllowed(View view);

    bool CanDelete(Element element);

    bool CanMove(Element element);

    ISelectionFilter CreateDocumentFilter(IPointSetter pointSetter, Document doc);

    bool IsViewHighlightable(View view);

    ISelectionFilter CreateIdListFilter(IList<ElementId> ids);

    bool CanHide(Element element);

    ISelectionFilter CreateHighlightFilter(UIDocument uidoc, ElementId id);

    bool CanSplit(Element element);

    ISelectionFilter CreateDocumentFilterFor(Document doc);

    ISelectionFilter CreateHighlightIdFilter(IList<ElementId> ids);

    bool CanConvert(Element element);

    ISelectionFilter CreateDeleteFilter();

    ISelectionFilter CreateMoveFilter();
}

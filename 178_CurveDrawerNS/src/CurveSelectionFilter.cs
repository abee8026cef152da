using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick of another curve than the given one (SelectionFilterFactory's curve filter): a
/// reference the factory supports in the active view whose curve is not the given curve.
/// </summary>
internal sealed class CurveSelectionFilter : ISelectionFilter
{
    private readonly Document _document;
    private readonly View _view;
    private readonly Curve _curve;
    private readonly SelectionFilterFactory _factory;

    public CurveSelectionFilter(UIApplication uiApplication, Curve curve, SelectionFilterFactory factory)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _view = uiApplication.ActiveUIDocument.ActiveGraphicalView;
        _curve = curve;
        _factory = factory;
    }

    public bool AllowElement(Element elem)
    {
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        if (!_factory.IsSupportedReference(_document, reference, _view))
            return false;
        var picked = _document.GetElement(reference)?.GetGeometryObjectFromReference(reference) as Curve;
        return picked == null || _curve == null || !IsSameCurve(picked, _curve);
    }

    private static bool IsSameCurve(Curve first, Curve second)
    {
        if (!first.IsBound || !second.IsBound)
            return false;
        return first.GetEndPoint(0).IsAlmostEqualTo(second.GetEndPoint(0)) && first.GetEndPoint(1).IsAlmostEqualTo(second.GetEndPoint(1));
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick of a curve to go on from (SelectionFilterFactory's connected point filter): curve
/// elements and the drawer's shapes, at a point on an open, bound curve of the active document.
/// </summary>
internal sealed class CurveSelectionFilter2 : ISelectionFilter
{
    private readonly Document _document;

    public CurveSelectionFilter2(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument.Document;
    }

    public bool AllowElement(Element elem)
    {
        return elem is CurveElement || elem is DirectShape;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        var curve = _document.GetElement(reference)?.GetGeometryObjectFromReference(reference) as Curve;
        return curve != null && curve.IsBound && !curve.GetEndPoint(0).IsAlmostEqualTo(curve.GetEndPoint(1));
    }
}

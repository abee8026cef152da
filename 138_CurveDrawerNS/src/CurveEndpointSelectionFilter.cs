/*
 * Limits picking to selectable elements, and to references whose picked point lies on an end of
 * their curve. AllowElement hands the element to the selectability detector. AllowReference first
 * resolves a curve from the reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Utils;
using System.Linq;

internal sealed partial class CurveEndpointSelectionFilter : ISelectionFilter
{
    private readonly Document _doc;
    private readonly ElementFilter2 _selectableDetector;
    public bool AllowElement(Element x)
    {
        var result = _selectableDetector.IsSelectable(x);
        return result;
    }
    public bool AllowReference(Reference x, XYZ y)
    {
        var curve = TryGetCurve(x);
        // A missing curve rejects the reference; otherwise the picked point must match either
        // endpoint within Toleranser.ПогрешностьПодбораКоординат.
        var result = curve is not null && new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }.Any(p => y.IsAlmostEqualTo(p, Toleranser.ПогрешностьПодбораКоординат));
        return result;
    }
}

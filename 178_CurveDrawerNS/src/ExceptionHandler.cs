using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pick filter that refuses every element and reference: a pick through it only waits until it is
/// cancelled.
/// </summary>
internal sealed class ExceptionHandler : ISelectionFilter
{
    public bool AllowElement(Element element) => false;

    public bool AllowReference(Reference reference, XYZ position) => false;
}

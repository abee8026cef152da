/*
 * Selection filter that accepts an element only when the checker reports it as a curve element and
 * isAllowed agrees.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed partial class ElementSelectionFilter : ISelectionFilter
{
    private readonly CurveElementChecker m_elementChecker;
    private readonly CurveProvider m_curveProvider;

    public bool AllowElement(Element elem)
    {
        // The && short-circuits, so isAllowed runs only for curve elements.
        return m_elementChecker.IsCurveElement(elem) && isAllowed(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // Every reference is accepted.
        return true;
    }
}

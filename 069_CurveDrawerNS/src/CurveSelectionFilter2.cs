/*
 * Revit selection filter that passes whole elements the element checker accepts, and passes picked
 * references only when they resolve to an allowed curve.
 */
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

internal sealed partial class CurveSelectionFilter2 : UI.Selection.ISelectionFilter
{
    private readonly UI.UIApplication uiApplication;
    private readonly bool isEnabled;
    private readonly CurveElementChecker curveElementChecker;
    private readonly DB.Document document;
    private readonly CurveProvider curveProvider;

    public bool AllowElement(DB.Element elem)
    {
        return curveElementChecker.IsCurveElement(elem);
    }

    public bool AllowReference(DB.Reference reference, DB.XYZ position)
    {
        DB.Curve curve = curveProvider.GetCurve(reference);
        // A reference with no curve is rejected here, so IsCurveAllowed never receives null.
        if (curve == null)
        {
            return false;
        }
        return IsCurveAllowed(curve);
    }
}

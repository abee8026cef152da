/*
 * Acts as a Revit selection filter. Elements are accepted or rejected by
 * ElementFilterFactory.Filter. References are accepted only when IDirectShapeManager finds a curve
 * for them and that curve's type is allowed; the constructor flag decides whether spline types are
 * allowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JetBrains.Annotations;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSelectionFilter7 : ISelectionFilter
{
    public CurveSelectionFilter7(UIApplication uiApplication, bool useDirectShapeTween)
    {
        _uiapp = uiApplication;
        _useDirectShapeTween = useDirectShapeTween;
        _actDoc = uiApplication.ActiveUIDocument.Document;
        _elementTypeGetter = ServiceLocator.Get<ElementFilterFactory>();
        _readCurve = ServiceLocator.Get<IDirectShapeManager>();
    }

    [NotNull]
    private readonly UIApplication _uiapp;

    private readonly bool _useDirectShapeTween;

    [NotNull]
    private readonly ElementFilterFactory _elementTypeGetter;

    [CanBeNull]
    private readonly Document _actDoc;

    [CanBeNull]
    private readonly IDirectShapeManager _readCurve;

    public bool AllowElement(Element elem)
    {
        var result = _elementTypeGetter.Filter(elem);
        return result;
    }

    public bool AllowReference(Reference reference, XYZ xyz)
    {
        // A reference for which no curve is found is rejected.
        var curve = _readCurve.FindCurve(reference);
        if (curve == null)
        {
            return false;
        }

        var result = LimitedCurve(curve);
        return result;
    }

    private bool LimitedCurve([NotNull] Curve curve)
    {
        // Because && binds tighter than ||, lines, arcs and ellipses always pass. Hermite and
        // NURBS splines pass only while _useDirectShapeTween is false, and any other curve type is
        // rejected.
        var result = curve is Line or Arc or Ellipse || !_useDirectShapeTween && curve is HermiteSpline or NurbSpline;
        return result;
    }
}

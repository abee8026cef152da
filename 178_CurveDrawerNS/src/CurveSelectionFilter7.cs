using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JetBrains.Annotations;

internal sealed class CurveSelectionFilter7 : ISelectionFilter
{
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
        var result = _elementTypeGetter.IsDirectShape(elem);
        return result;
    }

    public bool AllowReference(Reference reference, XYZ xyz)
    {
        var curve = _readCurve.GetCurveFromReference(reference);
        if (curve == null)
        {
            return false;
        }

        var result = LimitedCurve(curve);
        return result;
    }

    /// <summary>
    /// Lines, arcs and ellipses are always allowed. Hermite and NURBS splines are allowed only when
    /// _useDirectShapeTween is false.
    /// </summary>
    private bool LimitedCurve([NotNull] Curve curve)
    {
        var result = curve is Line or Arc or Ellipse || !_useDirectShapeTween && curve is HermiteSpline or NurbSpline;
        return result;
    }
}

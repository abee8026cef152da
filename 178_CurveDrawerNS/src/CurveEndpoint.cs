/*
 * Captures a curve's second end point and its tangent there, and carries an element that can be
 * attached afterwards. The tangent is the first derivative from ComputeDerivatives, not
 * normalized, so its length depends on the curve's parameterization. CreateEmpty builds an
 * instance whose curve, point and tangent are all null.
 */
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveEndpoint
{
    private readonly Curve _curve;
    private Element _element;
    private readonly XYZ _originPoint;
    private readonly XYZ _initialDragDirection;

    private CurveEndpoint(XYZ originPoint, XYZ dragDirection)
    {
        _originPoint = originPoint;
        _initialDragDirection = dragDirection;
    }

    public CurveEndpoint(Curve curve)
    {
        _originPoint = curve.GetEndPoint(1);
        _initialDragDirection = GetInitialDragDirection(curve);
        _curve = curve;
    }

    public Curve GetCurve()
    {
        return _curve;
    }

    public Element GetElement()
    {
        return _element;
    }

    public void SetElement(Element element)
    {
        _element = element;
    }

    public XYZ GetEndPoint()
    {
        return _originPoint;
    }

    public XYZ GetEndTangent()
    {
        return _initialDragDirection;
    }

    /// <summary>
    /// BasisX of the derivative transform at the end parameter is the first derivative there.
    /// </summary>
    private XYZ GetInitialDragDirection(Curve curve)
    {
        var parameter = curve.GetEndParameter(1);
        var transform = curve.ComputeDerivatives(parameter, false);
        var result = transform.BasisX;

        return result;
    }

    public static CurveEndpoint CreateEmpty()
    {
        return new CurveEndpoint(null, null);
    }
}

/*
 * Stores a curve's two endpoints, x taken from end index 1 and y from getOtherPoint, with an
 * optional curve and element.
 */
using Autodesk.Revit.DB;

internal sealed partial class CurveEndpoints
{
    private readonly Curve m_curve;
    private Element m_element;
    private readonly XYZ x;
    private readonly XYZ y;

    private CurveEndpoints(XYZ x, XYZ y)
    {
        this.x = x;
        this.y = y;
    }

    public CurveEndpoints(Curve curve)
    {
        x = curve.GetEndPoint(1);
        y = getOtherPoint(curve);
        m_curve = curve;
    }
}

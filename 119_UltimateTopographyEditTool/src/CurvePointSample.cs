/*
 * Holds one sample on a curve element: the element's id, the curve parameter and the evaluated
 * point with its elevation set, all fixed at construction, plus an anchor-side marker that can
 * still be changed.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurvePointSample
{
    private readonly ElementId elementId;

    private readonly double curveParameter;

    private readonly XYZ elevatedPoint;

    private AnchorSide marker;

    public CurvePointSample(CurveElement curveElement, double parameter, double elevation)
    {
        elementId = curveElement.Id;
        curveParameter = parameter;
        // Passing false makes Evaluate read the parameter as a raw value, not a normalized one;
        // the point then goes through SetElevation with the given elevation.
        elevatedPoint = curveElement.GeometryCurve.Evaluate(parameter, false).SetElevation(elevation);
        // The marker starts at AnchorSide's default value.
        SetMarker(default(AnchorSide));
    }

    public ElementId GetElementId()
    {
        return elementId;
    }

    public double GetCurveParameter()
    {
        return curveParameter;
    }

    public XYZ GetElevatedPoint()
    {
        return elevatedPoint;
    }

    public AnchorSide GetMarker()
    {
        return marker;
    }

    public void SetMarker(AnchorSide value)
    {
        marker = value;
    }
}

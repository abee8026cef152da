using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CurveSampleLocator
{
    /// <summary>
    /// Records a point on a curve element at a given parameter, moved to a chosen elevation.
    /// </summary>
    readonly ElementId curveId;
    readonly double parameter;
    readonly XYZ point;
    ElementState state;

    public CurveSampleLocator(CurveElement curveElement, double curveParameter, double elevation)
    {
        curveId = curveElement.Id;
        parameter = curveParameter;
        // Evaluate is called with normalized set to false, so curveParameter is the curve's raw
        // parameter, not a 0 to 1 fraction. Only Z is replaced by elevation.
        point = GeomUtils.SetElevation(curveElement.GeometryCurve.Evaluate(curveParameter, false), elevation);
        // Every new locator starts in ElementState.None.
        SetState(ElementState.None);
    }
}

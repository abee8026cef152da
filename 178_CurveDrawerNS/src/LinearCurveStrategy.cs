using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// A length dimension.
/// </summary>
internal sealed class LinearCurveStrategy : CurveDimensionGraphic
{
    public LinearCurveStrategy(nint windowHandle)
        : base(windowHandle, InternalUnitType.Length)
    {
    }
}

using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Trims or extends two curves towards each other at the same time.
/// </summary>
internal interface ICurvePairTrimmer
{
    (Curve, Curve) TrimPair(Document document, Curve firstCurve, Curve secondCurve, XYZ firstPoint, XYZ secondPoint);
}

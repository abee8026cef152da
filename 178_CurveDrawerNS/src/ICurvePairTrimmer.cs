using Autodesk.Revit.DB;

/// <summary>
/// Trims or extends two curves towards each other at the same time.
/// </summary>
internal interface ICurvePairTrimmer
{
    (Curve, Curve) TrimPair(Document document, Curve firstCurve, Curve secondCurve, XYZ firstPoint, XYZ secondPoint);
}

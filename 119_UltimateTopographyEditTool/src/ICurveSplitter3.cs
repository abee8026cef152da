/// <summary>
/// Splits one curve into profile points using the curve options.
/// </summary>
internal interface ICurveSplitter3
{
    System.Collections.Generic.IList<IProfilePoint> SplitCurve(Autodesk.Revit.DB.Curve curve, CurveOptionSettings settings);
}

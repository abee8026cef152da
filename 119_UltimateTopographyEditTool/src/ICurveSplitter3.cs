namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Splits one curve into profile points using the curve options.
/// </summary>
internal interface ICurveSplitter3
{
    System.Collections.Generic.IList<IProfilePoint> SplitCurve(Autodesk.Revit.DB.Curve curve, CurveOptionSettings settings);
}

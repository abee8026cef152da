using Autodesk.Revit.DB;

/// <summary>
/// Splits one curve into anchors according to the layer set.
/// </summary>
internal interface ILineSplitter
{
    IList<CurveAnchor> SplitCurve(Curve curve, LayerInfoSet layers);
}

using Autodesk.Revit.DB;

/// <summary>
/// The tuple returns the split curves plus the points produced; BoundKind picks the Min or Max
/// side.
/// </summary>
internal interface ISlabShapeSplitter
{
    (IList<Curve>, IList<XYZ>) SplitSlabShape(CurveAnchor start, CurveAnchor end, IList<CurveAnchor> anchors, IList<Curve> curves, BoundKind bound);
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The tuple returns the split curves plus the points produced; BoundKind picks the Min or Max
/// side.
/// </summary>
internal interface ISlabShapeSplitter
{
    (IList<Curve>, IList<XYZ>) SplitSlabShape(CurveAnchor start, CurveAnchor end, IList<CurveAnchor> anchors, IList<Curve> curves, BoundKind bound);
}

using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Splits one curve into anchors according to the layer set.
/// </summary>
internal interface ILineSplitter
{
    IList<CurveAnchor> SplitCurve(Curve curve, LayerInfoSet layers);
}

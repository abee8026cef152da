using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What ThreePointFrame and PlaneTransformer, its implementations, both hold: a transform of points and
/// curves into a local frame.
/// </summary>
internal interface IPointTransformer2
{
    Curve TransformCurve(Curve curve);
    XYZ TransformPoint(XYZ point);
    void TransformPoint(AxisDirection direction);
}

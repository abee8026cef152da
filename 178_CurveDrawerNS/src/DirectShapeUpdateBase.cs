using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Gives a curve shape a new size (a length, a radius or an ellipse axis) (DirectShapeResizer,
/// ArcShapeUpdater).
/// </summary>
internal interface DirectShapeUpdateBase
{
    void UpdateShape(DirectShape directShape, double size, CurveModifyOptions options);
}

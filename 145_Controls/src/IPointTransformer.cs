using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The inverse methods undo the forward ones; TransformBySettings changes the transform they all
/// use.
/// </summary>
internal interface IPointTransformer
{
    XYZ TransformPoint(XYZ point);

    XYZ InverseTransformPoint(XYZ point);

    Curve TransformCurve(Curve curve);

    Curve InverseTransformCurve(Curve curve);

    void TransformBySettings(TransformSettings settings);
}

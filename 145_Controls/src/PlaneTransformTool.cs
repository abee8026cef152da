using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds a plane and a transform for plane processing; both stay null until set.
/// </summary>
internal sealed class PlaneTransformTool : IPlaneProcessor
{
    Plane plane;
    Transform transform;

    public PlaneTransformTool() : base()
    {
    }
}

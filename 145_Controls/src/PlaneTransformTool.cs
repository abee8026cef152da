using Autodesk.Revit.DB;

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

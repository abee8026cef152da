using Autodesk.Revit.DB;

internal interface IPlaneProcessor
{
    /// <summary>
    /// Takes one plane.
    /// </summary>
    void ProcessPlane(Plane p0);
}

using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPlaneProcessor
{
    /// <summary>
    /// Takes one plane.
    /// </summary>
    void ProcessPlane(Plane p0);
}

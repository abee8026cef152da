namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Cuts with a plane.
/// </summary>
internal interface IPlaneCutter
{
    void CutWithPlane(Autodesk.Revit.DB.Plane plane);
}

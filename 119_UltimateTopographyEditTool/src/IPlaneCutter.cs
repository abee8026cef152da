/// <summary>
/// Cuts with a plane.
/// </summary>
internal interface IPlaneCutter
{
    void CutWithPlane(Autodesk.Revit.DB.Plane plane);
}

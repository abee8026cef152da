using Autodesk.Revit.DB;

internal interface IElevationShifter
{
    void UpdateShiftedOpenings(Toposolid source, double delta);
}

// Stand-in for the host (Revit API): which project-level guid to create.
namespace Autodesk.Revit.DB.IFC
{
    public enum IFCProjectLevelGUIDType
    {
        Building = 0,
        BuildingStorey = 1,
        Project = 2,
        Site = 3,
    }
}

// Stand-in for the host (Revit API): which copy of a shared family to keep on load.
namespace Autodesk.Revit.DB
{
    public enum FamilySource
    {
        Project = 0,
        Family = 1,
    }
}

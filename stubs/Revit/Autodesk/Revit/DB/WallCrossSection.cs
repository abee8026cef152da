// Stand-in for the host (Revit API): how a wall stands: vertical, slanted or tapered.
namespace Autodesk.Revit.DB
{
    public enum WallCrossSection
    {
        Vertical = 0,
        SingleSlanted = 1,
        Tapered = 2,
    }
}

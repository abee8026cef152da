// Stand-in for the host (Revit API): the kind of a wall type.
namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Unknown = -1,
        Basic,
        Curtain,
        Stacked
    }
}

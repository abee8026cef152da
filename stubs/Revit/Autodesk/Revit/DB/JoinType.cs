// Stand-in for the host (Revit API): how two wall ends join.
namespace Autodesk.Revit.DB
{
    public enum JoinType
    {
        Abut = 0,
        Miter = 1,
        SquareOff = 2,
    }
}

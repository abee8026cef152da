// Stand-in for the host (Revit API): how a compound structure's ends are capped.
namespace Autodesk.Revit.DB
{
    public enum EndCapCondition
    {
        BothCapped,
        NoneCapped,
        TopCapped,
        BottomCapped,
        NoEndCap,
        Exterior,
        Interior
    }
}

// Stand-in for the host (Revit API): the kinds of worksets.
namespace Autodesk.Revit.DB
{
    public enum WorksetKind
    {
        OtherWorkset = 0,
        UserWorkset = 1,
        FamilyWorkset = 2,
        StandardWorkset = 3,
        ViewWorkset = 4
    }
}

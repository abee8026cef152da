// Stand-in for the host (Revit API): the kinds of workset.
namespace Autodesk.Revit.DB
{
    public enum WorksetKind
    {
        FamilyWorkset,
        OtherWorkset,
        StandardWorkset,
        UserWorkset,
        ViewWorkset
    }
}

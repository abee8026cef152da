// Stand-in for the host (Revit API): how a view is duplicated.
namespace Autodesk.Revit.DB
{
    public enum ViewDuplicateOption
    {
        Duplicate,
        AsDependent,
        WithDetailing,
    }
}

// Stand-in for the host (Revit API): how a BRepBuilder finished.
namespace Autodesk.Revit.DB
{
    public enum BRepBuilderOutcome
    {
        Failure,
        Success
    }
}

// Stand-in for the host (Revit API): the answer to clashing type names in a copy.
namespace Autodesk.Revit.DB
{
    public enum DuplicateTypeAction
    {
        Abort,
        UseDestinationTypes
    }
}

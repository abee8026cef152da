// Stand-in for the host (Revit API): how serious a registered failure is.
namespace Autodesk.Revit.DB
{
    public enum FailureSeverity
    {
        None,
        Warning,
        Error,
        DocumentCorruption
    }
}

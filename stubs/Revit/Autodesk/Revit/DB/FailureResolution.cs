// Stand-in for the host (Revit API): a way of resolving a failure.
namespace Autodesk.Revit.DB
{
    public abstract class FailureResolution
    {
    }
}

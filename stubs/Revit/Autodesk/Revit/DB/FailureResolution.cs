// Stand-in for the host (Revit API): a resolution that a failure message offers.
namespace Autodesk.Revit.DB
{
    public abstract class FailureResolution
    {
    }
}

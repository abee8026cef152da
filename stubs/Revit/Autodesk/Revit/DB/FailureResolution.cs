// Stand-in for the host (Revit API): a way of resolving a posted failure.
namespace Autodesk.Revit.DB
{
    public class FailureResolution : object
    {
    }
}

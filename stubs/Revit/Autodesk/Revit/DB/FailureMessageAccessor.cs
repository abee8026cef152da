// Stand-in for the host (Revit API): one failure message as a preprocessor sees it.
namespace Autodesk.Revit.DB
{
    public class FailureMessageAccessor
    {
    }
}

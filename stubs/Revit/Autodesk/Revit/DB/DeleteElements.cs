// Stand-in for the host (Revit API): the resolution that deletes the failing elements.
namespace Autodesk.Revit.DB
{
    public class DeleteElements : FailureResolution
    {
    }
}

// Stand-in for the host (Revit API): the project information element of a document.
namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
    }
}

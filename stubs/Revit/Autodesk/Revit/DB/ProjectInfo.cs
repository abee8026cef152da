// Stand-in for the host (Revit API): the project information element of a document.
namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
        public string Author { get; set; } = string.Empty;

        public string OrganizationName { get; set; } = string.Empty;
    }
}

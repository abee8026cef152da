// Stand-in for the host (Revit API): one folder of the project browser that holds an element.
namespace Autodesk.Revit.DB
{
    public class FolderItemInfo
    {
        public string Name { get; set; }
    }
}

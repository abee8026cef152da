// Stand-in for the host (Revit API): a group of elements, held as an element.
namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
    }
}

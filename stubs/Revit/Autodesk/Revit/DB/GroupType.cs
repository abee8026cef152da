// Stand-in for the host (Revit API): the type of a group, held as an element.
namespace Autodesk.Revit.DB
{
    public class GroupType : ElementType
    {
    }
}

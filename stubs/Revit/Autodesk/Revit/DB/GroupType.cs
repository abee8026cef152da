// Stand-in for the host (Revit API): the type of a group.
namespace Autodesk.Revit.DB
{
    public class GroupType : ElementType
    {
    }
}

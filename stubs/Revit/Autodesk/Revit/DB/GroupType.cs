// Stand-in for the host (Revit API): the type of a group, which carries its name.
namespace Autodesk.Revit.DB
{
    public class GroupType : ElementType
    {
    }
}

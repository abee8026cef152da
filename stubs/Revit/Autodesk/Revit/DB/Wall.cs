// Stand-in for the host (Revit API): a wall, held as an element.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
    }
}

// Stand-in for the host (Revit API): a wall, held in memory with its location line, type, height and width.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
    }
}

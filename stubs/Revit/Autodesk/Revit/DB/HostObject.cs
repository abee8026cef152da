// Stand-in for the host (Revit API): an element that hosts others (walls, floors).
namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
    }
}

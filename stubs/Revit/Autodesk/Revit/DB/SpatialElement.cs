// Stand-in for the host (Revit API): an element that bounds a space (a room, an area).
namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element
    {
    }
}

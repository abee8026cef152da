// Stand-in for the host (Revit API): a room, area or space.
namespace Autodesk.Revit.DB
{
    public class SpatialElement : Element { }
}
